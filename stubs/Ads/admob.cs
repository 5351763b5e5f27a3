// The ad service stand-in: no ad network here. ShowAd logs that an ad was shown while ads are enabled.
using UnityEngine;

public class admob : SingletonMonoBehaviour<admob>
{
	public bool AdEnable = true;

	public void ShowAd ()
	{
		if (AdEnable) {
			Debug.Log ("ad shown");
		}
	}

	public void ChangeAdmobEnable (bool enable)
	{
		AdEnable = enable;
	}
}
