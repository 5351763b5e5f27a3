/*
 * Fades two scope images, A and D, in or out together, or D alone, with at most one fade coroutine
 * running at a time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SniperMask : SingletonMonoBehaviour<SniperMask>
{
    public Image A, D;

    IEnumerator current;

    /// <summary>
    /// The running fade is stopped before the new one starts, so two fades never fight over the
    /// alpha.
    /// </summary>
    public void SetShow(bool show)
    {
        if (current != null)
        {
            StopCoroutine(current);
        }
        current = ChangeColor(show);
        StartCoroutine(current);
    }

    public void SetShowOnlyD(bool show)
    {
        if (current != null)
        {
            StopCoroutine(current);
        }
        current = ChangeColorOnlyD(show);
        StartCoroutine(current);
    }

    public IEnumerator ChangeColor(bool show)
    {
        float targetAlpha = show ? 1f : 0f;
        float lerpT = 0f;
        while (true)
        {
            // lerpT grows at 2 per second and is snapped to 1 once it passes 0.98, so a fade lasts
            // about half a second.
            lerpT += Time.deltaTime * 2f;
            if (lerpT > 0.98f) lerpT = 1f;
            var c = A.color;
            var c2 = D.color;
            // Each frame lerps from the current alpha, not the starting one, so the change eases
            // toward the target.
            c.a = (Mathf.Lerp(c.a, targetAlpha, lerpT));
            A.color = c;
            c2.a = (Mathf.Lerp(c2.a, targetAlpha, lerpT));
            D.color = c2;
            yield return null;
            // The check after the yield means the final frame at lerpT 1 is drawn before the loop
            // exits.
            if (lerpT == 1f)
            {
                break;
            }
        }
    }

    /// <summary>
    /// Same fade as ChangeColor, but only D's alpha changes.
    /// </summary>
    public IEnumerator ChangeColorOnlyD(bool show)
    {
        float targetAlpha = show ? 1f : 0f;
        float lerpT = 0f;
        while (true)
        {
            lerpT += Time.deltaTime * 2f;
            if (lerpT > 0.98f) lerpT = 1f;
            var c2 = D.color;
            c2.a = (Mathf.Lerp(c2.a, targetAlpha, lerpT));
            D.color = c2;
            yield return null;
            if (lerpT == 1f)
            {
                break;
            }
        }
    }
}
