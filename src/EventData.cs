/*
 * Holds event master rows as a serializable list; GameData searches it by event_key and returns
 * content for text events.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// イベントのマスターデータ (Xml/Data/EventData, Xml/Data/MiniGameEventData)
/// </summary>
public class EventData : ScriptableObject {
	public List<Param> list = new List<Param>();

	[System.Serializable]
	public class Param {
		public int no;
		public string event_key = string.Empty;
		public string event_content = string.Empty;
		public string content = string.Empty;
		public string other = string.Empty;
	}
}
