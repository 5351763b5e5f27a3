/*
 * Runs one animated skinned mesh for an enemy type and animation, and registers it with
 * ShareAnimHolder so that many enemies can share its baked mesh. It starts inactive. The first
 * GetMesh call wakes it and returns null. While active, Update bakes the skinned mesh into
 * BakedMesh each frame, and it goes inactive again after 0.2 s without a request.
 */
using System.Collections.Generic;
using UnityEngine;

public class ShareAnim : MonoBehaviour
{
    public EnemyType enemyType;
    public EnemyAnimType enemyAnimType;
    SkinnedMeshRenderer skinnedMeshRenderer;
    Mesh BakedMesh;
    public List<Mesh> LodMeshes = new List<Mesh>();
    Animator Anim;
    GameObject SkinAnim;
    bool Active;
    public float AnimParameter;
    public string AnimParameterName = "Move";
    bool SetParameter;
    /// <summary>
    /// Seconds since the last GetMesh call while the object is active.
    /// </summary>
    float ActiveElapsed;

    public bool Initialized;

    public void Initialize()
    {
        if (Initialized)
            return;

        BakedMesh = new Mesh();
        Anim = GetComponentInChildren<Animator>();
        SkinAnim = Anim.gameObject;

        skinnedMeshRenderer = GetComponentInChildren<SkinnedMeshRenderer>();
        ShareAnimHolder.Ins.RegisterCommonAnim(enemyType, enemyAnimType, this);
        Anim.SetFloat(AnimParameterName, AnimParameter);
        skinnedMeshRenderer = GetComponentInChildren<SkinnedMeshRenderer>();
        // The animator object starts off and the renderer is hidden, so nothing is drawn or
        // animated until a mesh is requested.
        SetActive(false);
        skinnedMeshRenderer.enabled = false;

        Initialized = true;
    }

    public void Awake()
    {
        Initialize();
    }

    public void ChangeLodLevel(int level)
    {
        Initialize();
        // Clamping keeps the index inside the list; a level of 2 with two meshes uses index 1.
        level = Mathf.Clamp(level, 0, LodMeshes.Count - 1);
        
        skinnedMeshRenderer.sharedMesh = LodMeshes[level];
    }

    public Mesh GetMesh()
    {
        // Sets the animation parameter once, as soon as the Animator reports it is initialized.
        if (!SetParameter && Anim.isInitialized)
        {
            SetParameter = true;
            Anim.SetFloat(AnimParameterName, AnimParameter);
        }

        if (!Active)
        {
            ActiveElapsed = 0;
            SetActive(true);
            Anim.SetFloat(AnimParameterName, AnimParameter);
            // No mesh has been baked yet on a wake-up call, so callers get null for that frame.
            return null;
        }
        
        // Each request resets the idle timer and keeps the animation running.
        ActiveElapsed = 0;
        return BakedMesh;
    }

    public void Update()
    {
        if (Active)
        {
            ActiveElapsed += Time.deltaTime;
            // The same BakedMesh instance is rebaked every frame, so every caller holding it sees
            // the current pose.
            skinnedMeshRenderer.BakeMesh(BakedMesh);
        }
        // After more than 0.2 s with no request, the animator object is switched off to stop
        // animating and baking.
        if (Active && ActiveElapsed > 0.2f)
            SetActive(false);
    }

    public void SetActive(bool active)
    {
        SkinAnim.SetActive(active);
        Active = active;
    }
}
