/*
 * Holds item and archive master rows; GameData searches them by key for names, details and
 * combination data, and walks them in order to build the held-item maps.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// アイテム(item_)とアーカイブ(archive_)のマスターデータ (Xml/Data/ItemData)
/// </summary>
public class ItemData : ScriptableObject {
	public List<Param> list = new List<Param>();

	[System.Serializable]
	public class Param {
		public string key = string.Empty;
		public string name = string.Empty;
		public string detail = string.Empty;
		//組み合わせる相手のアイテム
		public string match_item = string.Empty;
		//組み合わせてできるアイテム
		public string matched_item = string.Empty;
		//組み合わせたら消えるか
		public bool delete_flg;
		public string match_event = string.Empty;
	}
}
