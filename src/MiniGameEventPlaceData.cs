/*
 * Holds the mini-game place master rows, each giving an event number, a place, the event and
 * horror event keys, and where the key is drawn.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// ミニゲームの鍵とイベントを置ける場所のマスターデータ (Xml/Data/MiniGameEventPlaceData)
/// </summary>
public class MiniGameEventPlaceData : ScriptableObject {
	public List<Param> list = new List<Param>();

	[System.Serializable]
	public class Param {
		public int eventNo;
		public string eventPlace = string.Empty;
		public string eventKey = string.Empty;
		public string horrorEventKey = string.Empty;
		//メスの表示位置
		public float keyX;
		public float keyY;
	}
}
