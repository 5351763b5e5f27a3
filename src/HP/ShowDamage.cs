using UnityEngine;
using UnityEngine.UI;

public class ShowDamage : SingletonMonoBehaviour<ShowDamage>
{
    public GameObject t;
    // Start is called before the first frame update
    void Start()
    {
        
    }
   public DamageTextScript Show(Transform ShowPos,float value) {
        GameObject g = Instantiate(t);
        g.transform.SetParent(transform);
        DamageTextScript damageTextScript = g.GetComponent<DamageTextScript>();
        damageTextScript.Initialize(ShowPos,value);
        return damageTextScript;
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
