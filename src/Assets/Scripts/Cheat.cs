/*
 * Shortcut actions: grant a coin worth 1000000 at the player's screen position, jump the player
 * between two spots, wipe saved data and reload the main scene, and switch ads from a UI toggle.
 */
using UnityEngine;
using UnityEngine.UI;


public class Cheat : SingletonMonoBehaviour<Cheat> {

    public Toggle AdToggle;
    public bool AdEnable = true;

    public void TapMoneyMax()
    {
		Coin coin = (Instantiate (PrefabManager.Ins.Coin) as GameObject).GetComponent<Coin>();
		coin.Initialize (1000000, LerpCamera.Ins.thisCamera.WorldToScreenPoint (DavidController.Ins.transform.position));
		// SetParent keeps world scale by default, so the scale is reset to one to make the coin
		// match the canvas.
		coin.transform.SetParent (InfoCanvas.Ins.transform);
		coin.transform.localScale = Vector3.one;
	}

    public void Warp()
    {
        // Within 10 units of the origin the player moves to (400,0,0); anywhere else the player
        // moves back to the origin.
        DavidController.Ins.transform.position = Vector3.Distance(DavidController.Ins.transform.position , Vector3.zero)<10?new Vector3(400,0,0):Vector3.zero;
    }

    public void ResetData(){
        SaveDataManager.ResetData();
        SceneMove.Ins.ToScene("MainScene");
    }
    
    public void ChangeAdEnable(){
        // AdEnable is the inverse of the toggle, so a checked toggle turns ads off.
        AdEnable = !AdToggle.isOn;
        admob.Ins.ChangeAdmobEnable(AdEnable);    
    }
    
}
