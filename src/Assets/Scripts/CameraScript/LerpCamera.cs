/*
 * Makes this camera trail SubCamera. Each frame it moves and turns a Time.deltaTime×10 share of
 * the way toward it. It also offers distance, on-screen and view-cone checks.
 */
using UnityEngine;
using Talranex.Utils;

public class LerpCamera : SingletonMonoBehaviour<LerpCamera>
{

	[SerializeField]
	public Camera thisCamera;//This game's camera

	[SerializeField]
	public Camera SubCamera;

	[SerializeField]
	public Transform cameraTarget;//The transform of the target camera

	void Start(){
		thisCamera = this.GetComponent<Camera>();
	}
	
	void Update(){
		var cameraPos = SubCamera.transform.position;
		// At 60 fps the share is about 0.17 per frame. Below 10 fps it passes 1, Lerp clamps it
		// and the camera snaps.
		this.transform.position = Vector3.Lerp (this.transform.position, cameraPos, Time.deltaTime*10);
		var rotation = SubCamera.transform.rotation;
		this.transform.rotation = Quaternion.Lerp (this.transform.rotation, rotation, Time.deltaTime*10);
	}

    public float GetDistance(Vector3 pos)
    {
        return Vector3.Distance(pos, this.transform.position);
    }

    public bool IsVisible(Vector3 pos, float margin = 0.1f)
    {
        return CheckScreenOut(pos, margin);
    }

    /// <summary>
    /// Projects the point into Camera.main viewport space, where 0 to 1 spans the screen. A margin
    /// of 0.1 accepts points up to 10% past each edge. A negative z means the point is behind the
    /// camera.
    /// </summary>
    bool CheckScreenOut(Vector3 _pos, float margin)
    {
        var diff = Camera.main.WorldToViewportPoint(_pos);
        if (diff.x < 0 - margin || diff.x > 1 + margin)
        { return false; }
        if (diff.y < 0 - margin || diff.y > 1 + margin)
        { return false; }
        if (diff.z < 0 - margin)
        { return false; }
        return true;
    }

    public bool InAngle(Vector3 pos)
    {
        // True when pos lies within 60° of the camera's forward direction, a cone 120° wide.
        float confineAngle = 60;
        var diff = Vector3.Angle(pos - thisCamera.transform.position, thisCamera.transform.forward);
        if (diff < confineAngle) { return true; }
        else { return false; }
    }
}
