using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// ダメージ表示用, リロード/ロックオン表示関連もここ
/// </summary>
public class InfoCanvas : SingletonMonoBehaviour<InfoCanvas>
{

}
