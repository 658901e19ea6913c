/*
 * Holds achievement master rows as a serializable list, which GameData loads from Resources once
 * and indexes by no.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// アチーブメントのマスターデータ (Xml/Data/AchievementData)
/// </summary>
public class AchievementData : ScriptableObject {
	public List<Param> list = new List<Param>();

	[System.Serializable]
	public class Param {
		public string no = string.Empty;
		public string point = string.Empty;
		public string hint = string.Empty;
		public string android_id = string.Empty;
	}
}
