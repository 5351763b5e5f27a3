/*
 * Fades a full-screen mask and its loading text to hide scene changes. On Awake, OpenScene sets
 * linear fog for the title or main scene and fades the mask out from opaque. ToScene fades the
 * mask in and loads the named scene once it is fully opaque.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;


public class SceneMove : SingletonMonoBehaviour<SceneMove>
{
    public Scenes currentScene;
    public Image Mask;
    public Text LoadText;

    public Coroutine c_ChangeScene;

    protected override void Awake()
    {
        base.Awake();
        OpenScene();
    }

    public void OpenScene()
    {
        if (currentScene == Scenes.Title)
        {
            RenderSettings.fogMode = FogMode.Linear;
            RenderSettings.fogStartDistance = 0;
            RenderSettings.fogEndDistance = 7;
        }
        else if (currentScene == Scenes.Main)
        {
            RenderSettings.fogMode = FogMode.Linear;
            RenderSettings.fogStartDistance = 2;
            RenderSettings.fogEndDistance = 200;
        }

        // The mask starts at alpha 1 and fades to 0, revealing the scene that just opened.
        StartCoroutine(MaskChange(false));
    }

    public void ToScene(string nextSceneName)
    {
        StartCoroutine(MaskChange(true, nextSceneName));
    }

    IEnumerator MaskChange(bool show, string nextSceneName = "")
    {
        // The mask blocks input only while it fades in before a load, so the player can't tap
        // through during the transition.
        Mask.raycastTarget = show;
        float firstColor = show ? 0 : 1;
        float alphaTarget = show ? 1 : 0;
        Mask.gameObject.SetActive(true);
        Mask.enabled = true;
        Color maskColor = Mask.color;
        Color loadTextColor = LoadText.color;
        maskColor.a = show ? 0 : 1;
        loadTextColor.a = maskColor.a;

        float lerpValue = 0f;
        while (lerpValue < 1)
        {
            // At 1.5 per second each fade lasts about 0.67 s, and the clamp ends it exactly at the
            // target alpha.
            lerpValue += Time.deltaTime * 1.5f;
            lerpValue = lerpValue >= 1 ? 1 : lerpValue;
            var alpha = Mathf.Lerp(firstColor, alphaTarget, lerpValue);
            maskColor.a = alpha;
            Mask.color = maskColor;

            loadTextColor.a = alpha;
            LoadText.color = loadTextColor;

            yield return null;
        }

        // The scene loads only after the mask is fully opaque, and a fade-out deactivates the mask
        // when it ends.
        if (show)
            SceneManager.LoadScene(nextSceneName);
        else
            Mask.gameObject.SetActive(false);

    }
}
