/*
 * Shows a damage number in screen space. Initialize parents it under the info canvas, writes the
 * value as a whole number with a coloured outline, and starts a fade. Update pins it each frame to
 * the screen projection of a fixed world point. The fade destroys the object once the text is
 * transparent.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public class DamageText : MonoBehaviour
{
    public Text ThisText;
    public Outline ThisOutline;
    public float elapsed = 0.0f;
    public bool Initialized = false;
    public bool FadeOuting = false;
    public Vector3 pos;
    /// <summary>
    /// Half-transparent outline presets that callers can pass as OutLineColor.
    /// </summary>
    public static Color BlueDamage = new Color() { r = 0, g = 0, b = 1, a = 0.5f };
    public static Color RedDamage = new Color() { r = 1, g = 0, b = 0, a = 0.5f };
    public void Initialize(float value, Color OutLineColor,Vector3 _pos)
    {
        transform.SetParent(InfoCanvas.Ins.transform);
        // SetParent keeps the world scale by adjusting localScale, so the scale is reset to 1
        // under the canvas.
        transform.localScale = Vector3.one;
        // The first sibling is drawn first, so later canvas elements render over it.
        transform.SetAsFirstSibling();
        pos = _pos;
        ThisText.text = value.ToString("f0");
        ThisOutline.effectColor = OutLineColor;
        StartCoroutine(FadeOut());
    }
    void Update()
    {
        transform.position = LerpCamera.Ins.thisCamera.WorldToScreenPoint(pos);
    }
    IEnumerator FadeOut()
    {
        Color targetColor = ThisText.color;
        targetColor.a = 0.0f;
        float lerp = 0.0f;
        float speed = 0.16f;
        while (lerp < 1.0f)
        {
            // Speed grows by lerp² per frame, so the fade starts at 0.16 per second and
            // accelerates. Each frame also lerps from the already faded colour, compounding the
            // effect.
            speed += lerp * lerp;
            lerp = Mathf.Clamp(lerp + Time.deltaTime * speed, 0, 1);
            ThisText.color = Color.Lerp(ThisText.color, targetColor, lerp);
            yield return null;
        }
        Destroy(gameObject);
    }
}
