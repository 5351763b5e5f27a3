/*
 * Fades a panel Image toward a show or hide color, one fade at a time. Initialize runs in Awake,
 * deactivates the panel and records its position.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class MaskPanel : SingletonMonoBehaviour<MaskPanel> {

	public Image Panel;
	public bool Initialized = false;
	public Vector3 PanelHidePos;
	public Color HideColor;
	public Color ShowColor;
	public Coroutine c_PanelMove;
	protected override void Awake () {
		Initialize ();
	}

	public void Initialize () {
		if (Initialized) {
			return;
		}
		Panel.gameObject.SetActive (false);
		PanelHidePos = Panel.rectTransform.localPosition;
		Initialized = true;
	}

	public void Show( bool ShowOrHide ) {
		// Stopping the running fade first keeps two fades from pulling the color toward different
		// targets.
		if (c_PanelMove != null) {
			StopCoroutine (c_PanelMove);
		}
		c_PanelMove = StartCoroutine (PanelMove (ShowOrHide));
	}

	private IEnumerator PanelMove(bool show){

		Panel.gameObject.SetActive (true);
		Color target = show ? ShowColor : HideColor;
		float lerpValue = 0;
		// The factor grows by 2×deltaTime and is clamped at 1, so after about half a second the
		// last step sets the exact target color. The panel is deactivated only after a fade-out.
		while (lerpValue < 1f) {
			lerpValue += Time.deltaTime * 2;
			lerpValue = lerpValue >= 1 ? 1 : lerpValue;
			Panel.color = Color.Lerp (Panel.color, target, lerpValue);
			yield return null;
		}

		if( !show )
			Panel.gameObject.SetActive (false);
	}
}
