using UnityEngine;
using UnityEngine.UI;

public class Enemys : SingletonMonoBehaviour<Enemys>
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
