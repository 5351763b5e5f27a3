/*
 * A shell that starts at 50 units/s along its facing. It explodes on the first collision or
 * trigger with anything but another shell, or after 10 s. Bomb shows the explosion object for one
 * second, destroys the shell, and damages the enemies within 7.5 units that EnemyManager returns,
 * pushing each one away from the blast.
 */
using UnityEngine;
using System.Collections.Generic;

public class TankAmmo : MonoBehaviour
{
    public float elapsed = 0;
    public Rigidbody rigid;
    public float Power = 100;
    public GameObject ex; 

    void Start()
    {
        rigid.velocity = transform.forward * 50;
    }

    public void SetPower(float _Power){
        Power = _Power;
    }

    public void OnCollisionEnter(Collision col)
    {        
        if(col.gameObject.GetComponent<TankAmmo>()==null){
            Bomb();
        }
    }
    
    public void OnTriggerEnter(Collider col)
    {        
        if(col.gameObject.GetComponent<TankAmmo>()==null){
            Bomb();
        }
    }

    public void Bomb()
    {
        // enabled serves as a fired-once flag, since a collision, a trigger and the timeout can
        // each call Bomb.
        if (!enabled) return;
        enabled = false;
        ex.SetActive(true);
        // Moving ex under World keeps it from being destroyed with the shell.
        ex.transform.SetParent(World.Ins.transform);
        ex.transform.position = transform.position;
        Destroy(ex,1);        

        // Destroy is deferred to the end of the frame, so transform.position below is still valid.
        Destroy(this.gameObject);

        Dictionary<string,Enemy> enemys = EnemyManager.Ins.GetInDistanceEnmey(transform.position,7.5f,3);

        if(enemys!=null && enemys.Count>0){

            foreach(KeyValuePair<string,Enemy> enemy in enemys){
                var dir =(enemy.Value.transform.position - transform.position);
                dir.Normalize();

                // The push is the unit direction from the blast, scaled to 25.
                enemy.Value.GetDamage(Power,dir*25);
            }
            
        }
    }

    void Update()
    {
        elapsed += Time.deltaTime;
        if(elapsed > 10){
            Bomb();
        }
    }
}
