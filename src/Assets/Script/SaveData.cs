/*
 * Serializable player progress that SaveDataManager stores with BinaryFormatter: settings,
 * per-item levels, highest cleared mission and coins.
 */
using UnityEngine;
using System;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml.Serialization;
using System.Collections.Generic;

[Serializable]
public class SaveData {

	public Dictionary<SettingGroupType, SettingType> Setting {
		get;
		set;
	}

	public Dictionary<ItemType, int> ItemLevel {
		get;
		set;
	}

	public int CleardMission { 
		get; 
		set; 
	}

	public int Coin {
		get;
		set;
	}

}
