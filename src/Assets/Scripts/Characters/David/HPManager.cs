/*
 * Each frame shows Hp with one decimal, then regenerates 0.5 Hp per second while alive, capped at
 * 100.
 */
using UnityEngine;
using UnityEngine.UI;
using Talranex.Utils;

public class HPManager : SingletonMonoBehaviour<HPManager>
{

    public Text HpText;


    // Update is called once per frame
    public void Update()
    {
        HpText.text = Lang.GetLang("Health ") + SingletonMonoBehaviour<DavidController>.Ins.Hp.ToString("f1");
        if (!SingletonMonoBehaviour<DavidController>.Ins.Dead)
        {
            SingletonMonoBehaviour<DavidController>.Ins.Hp += Time.deltaTime * 0.5f;

            SingletonMonoBehaviour<DavidController>.Ins.Hp = SingletonMonoBehaviour<DavidController>.Ins.Hp > 100 ? 100 : SingletonMonoBehaviour<DavidController>.Ins.Hp;
        }
    }
}
