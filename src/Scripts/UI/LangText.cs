using UnityEngine;
using UnityEngine.UI;

public static class Lang
{
    /// <summary>
    /// The game's text for a key; the game ships English, whose texts are the keys.
    /// </summary>
    public static string GetLang(string key)
    {
        return key;
    }
}

public class LangText : MonoBehaviour
{
    public string key;
    public Text targetText;
    public string suf = string.Empty;

    public void ChangeLang()
    {
        if (targetText != null)
        {
            targetText.text = Lang.GetLang(key) + suf;
        }
    }
}
