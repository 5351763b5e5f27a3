/*
 * Implements on-screen virtual sticks driven by UI drag events. A drag start spawns two images
 * from prefabs loaded in Start onto the nearest parent Canvas. Each later drag event for the same
 * pointer goes through SetDraggedPosition to the overridable SetDraggedPositionContinue, where
 * subclasses place the images and write currentDir. Only one pointer is tracked per component:
 * holding blocks new drags until OnEndDrag, which fades and destroys both images and resets the
 * output vectors. MoveInput and RotateInput clamp the knob to a ring around the drag start, while
 * UseInput reports the movement since the previous event.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.AI;


public class BaseInputDrag : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler {

	public Canvas InputCanvas;

	public GameObject InputCenterImg;
	public GameObject InputOutsideImg;

	public GameObject InputCenterImg_Obj;
	public GameObject InputOutsideImg_Obj;

	/// <summary>
	/// Rect that pointer positions are projected onto. When dragOnSurfaces is set, it is replaced
	/// by whatever RectTransform the pointer is currently over.
	/// </summary>
	public RectTransform m_DraggingPlane;
	/// <summary>
	/// Stays true from OnBeginDrag until OnEndDrag. holdingPointerId is the touch that owns the
	/// stick, and events from other pointers are filtered against it.
	/// </summary>
	public bool holding = false;
	public int holdingPointerId;

	public Vector3 bufRotatePos = Vector3.zero;

	/// <summary>
	/// Stick output on the horizontal plane: screen X goes to x and screen Y goes to z, with y
	/// always 0. It is zeroed when the drag ends.
	/// </summary>
	public Vector3 currentDir = Vector3.zero;

	public bool dragOnSurfaces = true;

	/// <summary>
	/// OnBeginDrag instantiates these prefabs, so they must be loaded here before any drag can
	/// start.
	/// </summary>
	protected void Start() {
		InputCenterImg = Resources.Load("InputCenterImg") as GameObject;
		InputOutsideImg = Resources.Load("InputOutsideImg") as GameObject;
	}
	
	public void OnBeginDrag(PointerEventData eventData)
	{
		// A second finger starting a drag while one is held is ignored, so each component drives
		// one stick at a time.
		if(holding) { return; }

		var canvas = FindInParents<Canvas>(gameObject);
		if (canvas == null) { return; }

		InputCenterImg_Obj = Instantiate(InputCenterImg);
		InputCenterImg_Obj.transform.SetParent(canvas.transform, false);
		InputCenterImg_Obj.transform.SetAsLastSibling();

		InputOutsideImg_Obj = Instantiate(InputOutsideImg);
		InputOutsideImg_Obj.transform.SetParent(canvas.transform, false);
		// The outside image becomes the last sibling after the center image, so it is drawn above
		// it.
		InputOutsideImg_Obj.transform.SetAsLastSibling();

		if(dragOnSurfaces) {
			m_DraggingPlane = transform as RectTransform;
		} else {
			m_DraggingPlane = canvas.transform as RectTransform;
		}

		holdingPointerId = eventData.pointerId;
		// Passing first as true lets the subclass place the base ring under the touch before the
		// knob is moved. holding is set only after this call.
		SetDraggedPosition(eventData, true);

		holding = true;
	}
	
	public void OnDrag(PointerEventData data)
	{
		// Drops events from other touches, and drags that arrive when no images exist.
		if(InputOutsideImg_Obj == null || data.pointerId != holdingPointerId) { return; }

		SetDraggedPosition(data);
	}

	private void SetDraggedPosition(PointerEventData data, bool first = false)
	{
		// When dragging on surfaces, the projection plane follows the UI element currently under
		// the pointer, provided it has a RectTransform.
		if(dragOnSurfaces && data.pointerEnter != null && data.pointerEnter.transform as RectTransform != null)
			m_DraggingPlane = data.pointerEnter.transform as RectTransform;

		SetDraggedPositionContinue(data, first, m_DraggingPlane);
  
	}

	/// <summary>
	/// Hook for subclasses. It does nothing here, so the base class alone never changes currentDir.
	/// </summary>
	public virtual void SetDraggedPositionContinue(PointerEventData data, bool first, RectTransform m_DraggingPlane) {

	}
	
	public void OnEndDrag(PointerEventData eventData)
	{
		if(eventData.pointerId != holdingPointerId) { return; }
		holding = false;

		if(InputCenterImg_Obj != null) {
			// The fade runs on this component, so it continues after holding is cleared. The
			// fields still point at the fading objects until the next drag replaces them.
			StartCoroutine(des(InputCenterImg_Obj));
			InputCenterImg_Obj.AddComponent<IgnoreRaycast>();
		}

		if(InputOutsideImg_Obj != null) {
			StartCoroutine(des(InputOutsideImg_Obj));
			InputOutsideImg_Obj.AddComponent<IgnoreRaycast>();
		}

		OnEndDragContinue();
	}

	public virtual void OnEndDragContinue() {
		bufRotatePos = Vector3.zero;
		currentDir = Vector3.zero;
	}

	/// <summary>
	/// Waits one frame, then each frame sets alpha to Lerp(current alpha, 0, t), with t rising by 3
	/// per second. The fade therefore finishes in about a third of a second and speeds up as it
	/// goes. It stops early if the object or image is gone, then destroys the object.
	/// </summary>
	public IEnumerator des(GameObject go) {
		yield return 0;

		var image = go.GetComponent<Image>();
		var color = image.color;
		float lerpTime = 0;
		while(lerpTime < 1) {
			if(image == null || go == null) { break; }
			lerpTime += Time.deltaTime * 3;
			var lerpColor = Mathf.Lerp(color.a, 0, lerpTime);
			color.a = lerpColor;
			image.color = color;
			yield return 0;
		}
		
		Destroy(go);
	}

	/// <summary>
	/// Checks the object itself first, then walks up the parent chain. It returns the first match,
	/// or null if no ancestor has the component.
	/// </summary>
	public static T FindInParents<T>(GameObject go) where T : Component
	{
		if (go == null) return null;
		var comp = go.GetComponent<T>();

		if (comp != null)
			return comp;
		
		Transform t = go.transform.parent;
		while (t != null && comp == null)
		{
			comp = t.gameObject.GetComponent<T>();
			t = t.parent;
		}
		return comp;
	}
}

public class MoveInput : BaseInputDrag {
	public override void SetDraggedPositionContinue(PointerEventData data, bool first, RectTransform m_DraggingPlane) {
		
		var centerRect = InputCenterImg_Obj.GetComponent<RectTransform>();

		Vector3 screenSpaceCameraPos;
		// If the screen point does not land on the plane, the call returns false and this event
		// changes nothing.
		var isRect = RectTransformUtility.ScreenPointToWorldPointInRectangle(m_DraggingPlane, data.position, data.pressEventCamera, out screenSpaceCameraPos);

		if(isRect) {
			if(first) {
				var outsideRect = InputOutsideImg_Obj.GetComponent<RectTransform>();
				outsideRect.position = screenSpaceCameraPos;
				outsideRect.rotation = m_DraggingPlane.rotation;
			}

			var maxDistance = 150;

			// Ring radius of 150 canvas units, converted to scaled space. For example, scaleFactor
			// 2 gives 300.
			var distance = (maxDistance) * InputCanvas.scaleFactor;
			var dis = Vector3.Distance(screenSpaceCameraPos, InputOutsideImg_Obj.transform.position);


			Vector3 target = Vector3.zero;
			// A pointer beyond the radius pulls the knob only to the ring's edge along the pointer
			// direction. At radius 300, a pointer 400 away leaves the knob 300 from the base.
			if(distance < dis) {
				Ray2D ray = new Ray2D();
				ray.origin = InputOutsideImg_Obj.transform.position;
				ray.direction = screenSpaceCameraPos - InputOutsideImg_Obj.transform.position;
				Vector2 point = ray.GetPoint(distance);
				target = new Vector3(point.x, point.y, 1);
				
			} else {
				target = screenSpaceCameraPos;
			}

			
			centerRect.position = target;

			// The offset is converted back to canvas units and halved. A knob at the full radius
			// of 150 gives 75, and 75 / 150 * 2 = 1, so each component of currentDir lies between
			// -1 and 1.
			var dirVec = (centerRect.position - InputOutsideImg_Obj.transform.position) / InputCanvas.scaleFactor * 0.5f;
			
			dirVec.z = dirVec.y;
			dirVec.y = 0;
			
			currentDir = (dirVec / (maxDistance)) * 2;
			
		}
	}
}

public class RotateInput : BaseInputDrag {
	/// <summary>
	/// Same ring clamp and mapping as MoveInput. Its currentDir is read from the rotateInput field.
	/// </summary>
	public override void SetDraggedPositionContinue(PointerEventData data, bool first, RectTransform m_DraggingPlane) {
		
		var centerRect = InputCenterImg_Obj.GetComponent<RectTransform>();

		Vector3 screenSpaceCameraPos;
		var isRect = RectTransformUtility.ScreenPointToWorldPointInRectangle(m_DraggingPlane, data.position, data.pressEventCamera, out screenSpaceCameraPos);

		if(isRect) {
			if(first) {
				var outsideRect = InputOutsideImg_Obj.GetComponent<RectTransform>();
				outsideRect.position = screenSpaceCameraPos;
				outsideRect.rotation = m_DraggingPlane.rotation;
			}
			
			var maxDistance = 150;

			var distance = (maxDistance) * InputCanvas.scaleFactor;
			var dis = Vector3.Distance(screenSpaceCameraPos, InputOutsideImg_Obj.transform.position);


			Vector3 target = Vector3.zero;
			if(distance < dis) {
				Ray2D ray = new Ray2D();
				ray.origin = InputOutsideImg_Obj.transform.position;
				ray.direction = screenSpaceCameraPos - InputOutsideImg_Obj.transform.position;
				Vector2 point = ray.GetPoint(distance);
				target = new Vector3(point.x, point.y, 1);
			} else {
				target = screenSpaceCameraPos;
			}

			
			centerRect.position = target;

			var dirVec = (centerRect.position - InputOutsideImg_Obj.transform.position) / InputCanvas.scaleFactor * 0.5f;

			dirVec.z = dirVec.y;
			dirVec.y = 0;
			
			currentDir = (dirVec / (maxDistance)) * 2;
		}
	}
}

public class UseInput : BaseInputDrag {
	public Vector3 offSet = Vector3.zero;
	/// <summary>
	/// No clamp here. The base ring is moved to the pointer after every event, so currentDir is the
	/// movement since the previous event rather than since the drag began.
	/// </summary>
	public override void SetDraggedPositionContinue(PointerEventData data, bool first, RectTransform m_DraggingPlane) {
		var centerRect = InputCenterImg_Obj.GetComponent<RectTransform>();

		Vector3 screenSpaceCameraPos;
		var isRect = RectTransformUtility.ScreenPointToWorldPointInRectangle(m_DraggingPlane, data.position, data.pressEventCamera, out screenSpaceCameraPos);

		if(isRect) {
			// offSet is cleared first, so an event that misses the plane leaves it at zero.
			offSet = Vector3.zero;
			if(first) {
				var outsideRect = InputOutsideImg_Obj.GetComponent<RectTransform>();
				outsideRect.position = screenSpaceCameraPos;
				outsideRect.rotation = m_DraggingPlane.rotation;
			}
			
			var maxDistance = 150;

			Vector3 target = Vector3.zero;
			target = screenSpaceCameraPos;

			
			centerRect.position = target;

			var dirVec = (centerRect.position - InputOutsideImg_Obj.transform.position) / InputCanvas.scaleFactor * 0.5f;

			dirVec.z = dirVec.y;
			dirVec.y = 0;
			
			// Example at scaleFactor 1: a 20-unit move gives dirVec 10, and 10 / 150 * 2 ≈ 0.133.
			// On the first event the base sits under the pointer, so the result is zero.
			currentDir = (dirVec / (maxDistance)) * 2;
			offSet = currentDir;
			var movedOutsideRect = InputOutsideImg_Obj.GetComponent<RectTransform>();
			movedOutsideRect.position = screenSpaceCameraPos;
			movedOutsideRect.rotation = m_DraggingPlane.rotation;
		}
	}
}
