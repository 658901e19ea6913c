/*
 * Holds master rows for touchable objects; GameData finds a row by event_key and reads its scenes,
 * start and not flags, and touch count.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// タッチできるオブジェクトのマスターデータ (Xml/Data/EventNameData)
/// </summary>
public class EventNameData : ScriptableObject {
	public List<Param> list = new List<Param>();

	[System.Serializable]
	public class Param {
		public string event_key = string.Empty;
		//配置シーン(カンマ区切り、空なら全シーン)
		public string scene = string.Empty;
		public string start_flg = string.Empty;
		public string not_flg = string.Empty;
		public int touch_count;
	}
}
