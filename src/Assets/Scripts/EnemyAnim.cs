/*
 * Switches an enemy between two renderings. Hit and attack use a live Animator on a skinned mesh,
 * while idle, walk and run use a plain mesh filter fed from a shared pool keyed by enemy type and
 * state. SetAnim chooses the path and records the state in LastEan. Update refreshes the pooled
 * mesh every 0.15 s and keeps retrying the pool while none was found. AttackEnter, AttackExit,
 * HitEnter and HitExit track the triggered states, and both exits fall back to walking. LockOn and
 * LockOut swap in the outline material unless the enemy is dead.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections.Generic;

public class EnemyAnim : MonoBehaviour,IRecieveMessage {

	public AudioSource Hit;
	public Enemy enemy;
	public GroundEnemyBehaviour groundEnemyBehaviour;
	GameObject SkinmeshAnimObj;
	public SkinnedMeshRenderer sMeshRenderer;
	public List<Mesh> LodMeshes = new List<Mesh>();

	public GameObject CommonAnimObj;
	public MeshFilter meshFilter;
	public MeshRenderer meshRenderer;

	public EnemyType et;

	public EnemyAnimType LastEan;
	Animator Anim;
	Mesh BakedMesh;

	UpdateInterval interval4GetMesh;


	/// <summary>
	/// OutLined records which material is applied, so LockOn and LockOut change the renderers only
	/// when the state actually changes.
	/// </summary>
	public bool OutLined ;

	public Material Usually;
	public Material OutLine;

	public bool InAttack;
	public bool InHit;

	/// <summary>
	/// Set when the pool had no mesh for the last locomotion state, so that Update retries.
	/// </summary>
	public bool HaveNotShared;

	bool Initalized;


	public void LockOn(){
		if (enemy.Dead)
			return;

		if (!OutLined) {

			if (meshRenderer != null) {
				meshRenderer.sharedMaterial = OutLine;
			}

			if (sMeshRenderer != null) {
				sMeshRenderer.sharedMaterial = OutLine;
			}

			OutLined = true;
		}
	}

	public void LockOut(){
		if (enemy.Dead)
			return;

		if (OutLined) {

			if (meshRenderer != null) {
				meshRenderer.sharedMaterial = Usually;
			}

			if (sMeshRenderer != null) {
				sMeshRenderer.sharedMaterial = Usually;
			}

			OutLined = false;
		}
	}

	public void AttackEnter(){
		InAttack = true;
	}

	public void AttackExit(){
		InAttack = false;
		SetAnimIfNew (EnemyAnimType.Walk);
	}

	public void HitEnter(){
		Hit.Play ();
		InHit = true;
	}

	public void HitExit(){
		InHit = false;
		SetAnimIfNew (EnemyAnimType.Walk);
	}

	/// <summary>
	/// Initalize runs first so sMeshRenderer is found even if this is called before Start. The
	/// level is clamped: for example, level 5 with three meshes uses index 2.
	/// </summary>
	public void ChangeLodLevel(int level){


      Initalize ();

		level = Mathf.Clamp (level, 0, LodMeshes.Count - 1);

		sMeshRenderer.sharedMesh = LodMeshes  [level];
	}

	public void Start(){
        Initalize ();
	}

	/// <summary>
	/// Runs only once, and every public entry point calls it, so the fields are ready in any call
	/// order. It starts with the skinned object shown and the pooled-mesh object hidden.
	/// </summary>
	public void Initalize(){
		if (Initalized)
			return;

		Hit = GetComponent<AudioSource> ();
		enemy = GetComponent<Enemy> ();
		groundEnemyBehaviour = GetComponent<GroundEnemyBehaviour> ();


		interval4GetMesh = new UpdateInterval (0.15f);

		Anim = GetComponentInChildren<Animator> (true);

		SkinmeshAnimObj = Anim.gameObject;
		sMeshRenderer = SkinmeshAnimObj.GetComponentInChildren<SkinnedMeshRenderer>(true);

		meshFilter = CommonAnimObj.GetComponent<MeshFilter> ();
		meshRenderer = CommonAnimObj.GetComponent<MeshRenderer> ();

		SkinmeshAnimObj = Anim.gameObject;

		SkinmeshAnimObj.SetActive (true);
		CommonAnimObj.SetActive (false);


		BakedMesh = new Mesh ();


		OutLined = false;

		meshRenderer.sharedMaterial = Usually;
		sMeshRenderer.sharedMaterial = Usually;

		// Initalized is set before ChangeLodLevel so that call's own Initalize returns
		// immediately.
		Initalized = true;

		ChangeLodLevel  (EnemyLodLevel.Ins.level);
	}

	
	/// <summary>
	/// Casts the number straight to EnemyAnimType without a range check.
	/// </summary>
	public void SetAnim(int animType){

		SetAnim ((EnemyAnimType)animType);
	
	
	}



	/// <summary>
	/// Skips repeats, so the per-frame speed checks do not restart the same state.
	/// </summary>
	public void SetAnimIfNew(EnemyAnimType animType){

		if (LastEan == animType)
			return;

		SetAnim (animType);
	}


	public void SetAnim(EnemyAnimType animType){
		Initalize ();
		
		HaveNotShared = false;

		// Hit and attack always run on the live Animator through triggers; CullCompletely stops
		// the animation while the enemy is off-screen.
		if (animType == EnemyAnimType.Hit || animType == EnemyAnimType.Attack) {
			
			Anim.cullingMode = AnimatorCullingMode.CullCompletely;
			
			SkinmeshAnimObj.SetActive (true);
			CommonAnimObj.SetActive (false);
			
			if (animType == EnemyAnimType.Hit) {
				Anim.SetTrigger ("Hit");
			} else if (animType == EnemyAnimType.Attack) {
				Anim.SetTrigger ("Attack");
			}

		} else {


			// Other states ask the pool first; if a mesh is found, the skinned object is hidden
			// and the plain mesh is shown.
			Mesh mesh = ShareAnimHolder.Ins.GetMesh (et, animType);

			if (mesh != null) {
				meshFilter.mesh = mesh;
				SkinmeshAnimObj.SetActive (false);
				CommonAnimObj.SetActive (true);
			} else {
				HaveNotShared = true;
				meshFilter.mesh = mesh;

				SkinmeshAnimObj.SetActive (true);
				CommonAnimObj.SetActive (false);

				// Without a pooled mesh, the Animator's Move parameter is set instead: Idle 0,
				// Walk 0.2, Run 1. Any other state is marked with -1 and leaves Move unchanged.
				float move = animType == EnemyAnimType.Idle ? 0 : animType == EnemyAnimType.Walk ? 0.2f : animType == EnemyAnimType.Run ? 1 : -1;

				if (move != -1) {
					Anim.SetFloat ("Move", move);
				}
			}

		}
		
		// LastEan is set for triggered states too, so SetAnimIfNew and Update see the current
		// state.
		LastEan = animType;
	}


	void Update(){

		// While the plain mesh is shown, it is replaced every 0.15 s with whatever mesh the pool
		// now returns for this type and state.
		if (CommonAnimObj.activeSelf) {
			if (interval4GetMesh.IsTimeHasCome (Time.deltaTime)) {
				meshFilter.mesh = ShareAnimHolder.Ins.GetMesh (et, LastEan);
			}
		}



		
		// Locomotion states that lacked a pooled mesh call SetAnim again on the timer, and switch
		// to the plain mesh once the pool has one.
		if (HaveNotShared) {
			if (LastEan == EnemyAnimType.Idle
			    || LastEan == EnemyAnimType.Walk
			    || LastEan == EnemyAnimType.Run) {

				if (interval4GetMesh.IsTimeHasCome (Time.deltaTime)) {
					SetAnim( LastEan);
				}
			}
		}

	}
}
