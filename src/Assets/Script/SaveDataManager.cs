/*
 * Keeps one cached SaveData in static state, loaded lazily from PlayerPrefs and written back after
 * each change. Any public accessor first runs Initialize. Initialize builds the key from
 * Setting.GameID and loads a base64 BinaryFormatter blob; if none exists, it creates and saves
 * defaults. Deserialization passes through SaveDataBinder, which rejects types outside an
 * allowlist. ReadCsvToDic turns a tab-separated text resource into rows keyed by their first
 * column.
 */
using UnityEngine;
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml.Serialization;
using System.Collections.Generic;

public class SaveDataManager
{
	static SaveData saveData;
	public static Dictionary<int, Dictionary<string, string>> EnemyData;
	public static Dictionary<int, Dictionary<string, string>> ItemData;
	static string saveKey = String.Empty;

	/// <summary>
	/// ResetData clears this so the next Initialize reloads from storage.
	/// </summary>
	public static bool Initialized = false;


	public static SaveData GetSaveData ()
	{
		Initialize ();
		return saveData;
	}

	/// <summary>
	/// Replaces the cached object outright, without running Initialize, and writes it.
	/// </summary>
	public static void PutSaveData (SaveData _saveData)
	{
		saveData = _saveData;
		Save ();
	}

	public static void SaveCoin (int Coin)
	{
		saveData = GetSaveData ();
		saveData.Coin = Coin;
		Save ();
	}

	public static void ChangedSetting (Dictionary<SettingGroupType, SettingType> Settings)
	{
		saveData = GetSaveData ();
		saveData.Setting = Settings;
		Save ();
	}

	public static void ChangedItemLevel (ItemType itemType, int newLevel)
	{
		saveData = GetSaveData ();
		// Indexer assignment adds the item if it is missing or overwrites its level.
		saveData.ItemLevel [itemType] = newLevel;
		Save ();
	}

	/// <summary>
	/// Keeps only the highest id: clearing 3 after 5 leaves 5. The data is written either way.
	/// </summary>
	public static void CleardMission (int missionId)
	{
		Initialize ();
		if (saveData.CleardMission < missionId) {
			saveData.CleardMission = missionId;
		}
		Save ();
	}

	public static void GetCleardMission ()
	{
		Initialize ();
	}

	/// <summary>
	/// DeleteAll removes every PlayerPrefs key, not only the save key. With the key gone, Load
	/// yields null, so Initialize rebuilds and saves the defaults.
	/// </summary>
	public static void ResetData ()
	{
		PlayerPrefs.DeleteAll ();
		Initialized = false;
		Initialize ();
	}

	/// <summary>
	/// Returns true when already set up or when defaults were just created, and false when existing
	/// data was loaded.
	/// </summary>
	static bool Initialize ()
	{
		if (Initialized) {
			return true;
		}
		saveKey = "Game" + Setting.GameID;

		// Set before the first Deserialize so Mono's BinaryFormatter uses its reflection-based
		// serializer.
		Environment.SetEnvironmentVariable ("MONO_REFLECTION_SERIALIZER", "yes");
		Load ();

		if (saveData != null) {
			Initialized = true;
			return false;
		}
		// Defaults give each listed setting a level, each listed item level 0, and 0 coins;
		// CleardMission keeps int's default 0. They are saved at once, so the next launch loads
		// them.
		saveData = new SaveData ();
		saveData.Setting = new Dictionary<SettingGroupType, SettingType> ();
		saveData.Setting [SettingGroupType.Resolution] = SettingType.High;
		saveData.Setting [SettingGroupType.CityLodLevel] = SettingType.Low;
		saveData.Setting [SettingGroupType.EnemyLodLevel] = SettingType.Low;
		saveData.Setting [SettingGroupType.Sea] = SettingType.Low;
		saveData.Setting [SettingGroupType.Shadow] = SettingType.Low;
		saveData.Setting [SettingGroupType.Sky] = SettingType.High;
		saveData.Setting [SettingGroupType.EnemyAmount] = SettingType.Middle;
		saveData.Setting [SettingGroupType.ItemAmount] = SettingType.Middle;
		saveData.Setting [SettingGroupType.Rag] = SettingType.Middle;

		saveData.ItemLevel = new Dictionary<ItemType, int> ();
		saveData.ItemLevel [ItemType.AssaultRifle] = 0;
		saveData.ItemLevel [ItemType.FlameThrower] = 0;
		saveData.ItemLevel [ItemType.GolfClub] = 0;
		saveData.ItemLevel [ItemType.Handgun] = 0;
		saveData.ItemLevel [ItemType.Katana] = 0;
		saveData.ItemLevel [ItemType.Revolver] = 0;
		saveData.ItemLevel [ItemType.RocketLauncher] = 0;
		saveData.ItemLevel [ItemType.ShotGun] = 0;
		saveData.ItemLevel [ItemType.Sniper] = 0;
		saveData.ItemLevel [ItemType.Taser] = 0;
		saveData.ItemLevel [ItemType.AirPlane] = 0;
		saveData.ItemLevel [ItemType.Scooter] = 0;
		saveData.ItemLevel [ItemType.Truck] = 0;
		saveData.ItemLevel [ItemType.Tank] = 0;


		saveData.Coin = 0;

		Save ();
		Initialized = true;
		return true;
	}

	/// <summary>
	/// Columns are split on tabs. The first non-empty line gives the headers, and each later line
	/// is keyed by int.Parse of its first cell, mapping header to cell. For example, "id\tname"
	/// then "3\tZombie" gives {3: {id:"3", name:"Zombie"}}. A repeated id replaces the earlier row.
	/// A line with more cells than headers, or a non-integer first cell, throws.
	/// </summary>
	static Dictionary<int, Dictionary<string, string>> ReadCsvToDic (string path)
	{	
		Dictionary<int, Dictionary<string, string>> Dics = new Dictionary<int, Dictionary<string, string>> ();
		List<string> headers = new List<string> ();

		TextAsset csv = Resources.Load ("TextData/" + path) as TextAsset;

		// Removing \r makes CRLF files split the same as LF ones.
		string enterText = csv.text.Replace ("\r", string.Empty);
		Resources.UnloadAsset (csv);
		csv = null;
		bool isTop = true;
		// 改行で分割
		foreach (var line in enterText.Split('\n')) {
			if (line == String.Empty) {
				continue;
			}
			if (isTop) {
				foreach (var row in line.Split('\t')) {
					headers.Add (row);
				}
				isTop = false;
			} else {
				int ti = 0;
				int index = int.Parse (line.Split ('\t') [0]);
				Dics [index] = new Dictionary<string, string> ();
				foreach (var row in line.Split('\t')) {
					Dics [index] [headers [ti]] = row;
					ti++;
				}
			}
		}
		return Dics;
	}

	static void Load ()
	{
		saveData = LoadObject<SaveData> (saveKey);
	}

	static void Save ()
	{
		SaveObject<SaveData> (saveKey, saveData);
		PlayerPrefs.Save ();
	}

	/// <summary>
	/// Serializes into memory and base64-encodes the bytes so they fit in a PlayerPrefs string.
	/// Save then calls PlayerPrefs.Save.
	/// </summary>
	static void SaveObject<T> (string prefKey, T serializableObject)
	{
		MemoryStream memoryStream = new MemoryStream ();
		BinaryFormatter binaryFormatter = new BinaryFormatter ();
		binaryFormatter.Serialize (memoryStream, serializableObject);
		string b64_str = Convert.ToBase64String (memoryStream.ToArray ());
		PlayerPrefs.SetString (prefKey, b64_str);
	}

	static T LoadObject<T> (string prefKey)
	{
		// A missing key returns default(T), null for SaveData, which Initialize treats as no save.
		if (!PlayerPrefs.HasKey (prefKey)) {

			return default(T);
		}
		BinaryFormatter binaryFormatter = new BinaryFormatter ();
		// The binder is installed before Deserialize so every type named in the stored bytes is
		// checked.
		binaryFormatter.Binder = new SaveDataBinder ();
		string b64_str = PlayerPrefs.GetString (prefKey);
		MemoryStream memoryStream = new MemoryStream (Convert.FromBase64String (b64_str));

		T _obj = (T)binaryFormatter.Deserialize (memoryStream);
		return _obj;
	}

	// Only lets the save data's own types and generic collections of them through.
	sealed class SaveDataBinder : SerializationBinder
	{
		public override Type BindToType (string assemblyName, string typeName)
		{
			Type type = Type.GetType (typeName + ", " + assemblyName);
			if (type == null || !IsAllowed (type)) {
				throw new SerializationException ("Unexpected type in save data: " + typeName);
			}
			return type;
		}

		/// <summary>
		/// Arrays are judged by their element type. Otherwise a type must be listed here, or be a
		/// generic from mscorlib's System.Collections.Generic whose type arguments all pass. For
		/// example, Dictionary&lt;ItemType,int&gt; passes because ItemType and int both pass.
		/// </summary>
		static bool IsAllowed (Type type)
		{
			if (type.IsArray) {
				return IsAllowed (type.GetElementType ());
			}
			if (type == typeof(SaveData) || type == typeof(SettingGroupType) || type == typeof(SettingType) || type == typeof(ItemType)
				|| type.IsPrimitive || type == typeof(string)) {
				return true;
			}
			if (type.Assembly != typeof(object).Assembly || type.Namespace != "System.Collections.Generic") {
				return false;
			}
			foreach (Type arg in type.GetGenericArguments ()) {
				if (!IsAllowed (arg)) {
					return false;
				}
			}
			return true;
		}
	}
}
