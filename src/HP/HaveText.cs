/*
 * Singleton wrapping one Text; SetText replaces its content outright.
 */
using UnityEngine;
using UnityEngine.UI;

public class HaveText : SingletonMonoBehaviour<HaveText>
{
    public Text t;
    public void SetText(string str) {
        t.text = str;
    }
}
