/*
 * Swaps the mesh on a MeshFilter for the LOD entry whose near value is closest to the camera
 * distance, checking at randomized intervals.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SimpleLods : MonoBehaviour
{
    public UpdateInterval ui;
    public MeshFilter mf;
    public List<LODs> lods;

    public float lastNear;

    // Use this for initialization
    void Start()
    {
        // A random 0.5 to 1.5 second period spreads the checks of many objects over different
        // frames.
        ui = new UpdateInterval(0.5f + Random.value, 0f);
        if (mf == null)
        {
            mf = GetComponent<MeshFilter>();
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (ui.IsTimeHasCome(Time.deltaTime))
        {
            float dis = LerpCamera.Ins.GetDistance(transform.position);
            // The closest near value wins. For example, at distance 30 with near values 0, 25 and
            // 60, the 25 entry is picked.
            var a = lods.OrderBy(o =>
            {
                return Mathf.Abs(dis - o.near);
            }).First();

            if (lastNear == a.near) return;

            if (mf.sharedMesh != a.mesh)
            {
                mf.sharedMesh = a.mesh;
                lastNear = a.near;
            }
        }
    }
}
