using UnityEngine;
using UnityEngine.UI;

public class Vehicles : SingletonMonoBehaviour<Vehicles>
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
