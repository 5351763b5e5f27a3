/*
 * Static game-wide values. The static constructor, run on first access to any member, builds hall
 * from hallhost and GameID and records the screen size at that moment.
 */
using UnityEngine;

static public class Setting
{
	static public bool Debug = false;

	static public string host = string.Empty;
	static public string hall = string.Empty;
	static public string GameID = "17";
	static public string hallhost = "http://gamehall.example/home/gameinfo?gameid=";

	static public string AdmobID_ios = "YOUR_ADMOB_IOS_AD_UNIT_ID";
	static public string AdmobID_android = "YOUR_ADMOB_ANDROID_AD_UNIT_ID";
	static Setting()
	{
		hall = hallhost + GameID;

		OriginWidth = Screen.width;
		OriginHeight = Screen.height;
	}
	static public int OriginWidth;
	static public int OriginHeight;
}
