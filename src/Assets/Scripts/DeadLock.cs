/*
 * Freezes a skinned ragdoll after a delay that depends on quality. Update counts time up to
 * RagTime, then Lock bakes the current pose into a static mesh with a convex collider and its own
 * Rigidbody and deletes the bones. Fall then switches the collider off so the body drops, and
 * destroys the object a second later. The baked mesh belongs to this component and is released in
 * OnDestroy.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DeadLock : MonoBehaviour
{
    public SkinnedMeshRenderer smr;
    public MeshFilter mf;

    public Collider col;

    public GameObject bones;
    public float elapsed = 0;

    public bool Locked = false;

    public float RagTime;

    // Use this for initialization
    void Start()
    {
        elapsed = 0;
        Locked = false;
        // Low quality locks after 0.1 s, Middle after 1 s, and any other setting after 2 s.
        RagTime = SingletonMonoBehaviour<RagSetting>.Ins.RagSettingQuality == SettingType.Low ? 0.1f : SingletonMonoBehaviour<RagSetting>.Ins.RagSettingQuality == SettingType.Middle ? 1f : 2f;
    }

    // Update is called once per frame
    void Update()
    {
        if (Locked)
        {
            return;
        }
        elapsed += Time.deltaTime;
        if (elapsed > RagTime)
        {
            Locked = true;
            Lock();

        }

    }

    void Lock()
    {
        Mesh m = new Mesh();
        // BakeMesh snapshots the skinned pose at this moment, so the static copy matches where the
        // ragdoll lies.
        smr.BakeMesh( m );
        // Pass to meshfilter
        mf.mesh = m;

        // The material is read before the skinned renderer is destroyed because it is reapplied to
        // the new MeshRenderer.
        Material mt = smr.sharedMaterial;

        GameObject obj = smr.gameObject;
        smr.enabled = false;
        DestroyImmediate(smr);

        MeshCollider mc = obj.AddComponent<MeshCollider>();
        mc.convex = true;

        MeshRenderer mr = obj.AddComponent<MeshRenderer>();
        mr.sharedMaterial = mt;

        Rigidbody rigidbody = gameObject.AddComponent<Rigidbody>();

        rigidbody.drag = 1;


        Destroy(bones);

        // Example: a RagTime of 1 gives a wait of 1 to 2 s, and a RagTime of 0.1 gives 0.01 to
        // 0.11 s.
        float waitSec = Mathf.Pow(RagTime,2) + Random.value * RagTime;

		StartCoroutine (Fall(mc, waitSec));
    }    

	IEnumerator Fall(MeshCollider mc, float waitSec){

        // A collider whose bounds diagonal exceeds 30 units is turned off at once instead of after
        // the wait.
        if(mc.bounds.size.magnitude>30){
            mc.enabled = false;
        }

        yield return new WaitForSeconds(waitSec);

        Rigidbody r = this.gameObject.GetComponent<Rigidbody>();

        r.drag = 0.5f;
        mc.enabled = false;
        r.WakeUp();

        yield return new WaitForSeconds(1);

        Destroy(this.gameObject);


    }

    void OnDestroy()
    {
        // Only a locked object holds a mesh baked here, so only then is the filter's mesh
        // destroyed.
        if (Locked) Destroy(mf.sharedMesh);
    }
}
