/*
 * Shows a floating number for a hit. Initialize writes the value and a jittered world point, and
 * Update reprojects that point to the screen each frame. A coroutine destroys the object one
 * second later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DamageTextScript : MonoBehaviour
{
    public Text text;
    public Vector3 p = new Vector3() { };
    public Outline outLine;
    public void Initialize(Transform _t,float value) {
        text.text = value.ToString("f1");
        p = _t.position;
        // Adds up to ±0.5 on each axis, so repeated hits on one transform don't overlap exactly.
        p += new Vector3(Random.value - 0.5f, Random.value - 0.5f, Random.value - 0.5f);
        StartCoroutine(FadeOut());
    }
    private void Update() {
        if (InAngle(p)) {
            text.enabled = true;
            Vector3 p2 = LerpCamera.Ins.thisCamera.WorldToScreenPoint(p);
            text.transform.position = p2;
        }
        else {
            text.enabled = false;
        }
    }
    /// <summary>
    /// True only when the point lies under 80 degrees from the camera's forward direction. Points
    /// behind the camera still get a screen position, so this test hides them.
    /// </summary>
    public bool InAngle(Vector3 pos) {
        float outAngle = 80.0f;
        float angle = Vector3.Angle(pos - LerpCamera.Ins.thisCamera.transform.position, LerpCamera.Ins.thisCamera.transform.forward);
        if (angle < outAngle) {
            return true;
        }
        else {
            return false;
        }
    }
    public IEnumerator FadeOut() {
        yield return new WaitForSeconds(1.0f);
        Destroy(gameObject);
    }
}
