/*
 * Holds scene master rows; GameData keys them by scene name to find a scene's place, floor and
 * decision flag, and the rows also carry camera, texture, touch prefab, BGM and event data.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// シーンのマスターデータ (Xml/Data/SceneData, Xml/Data/MiniGameSceneData)
/// </summary>
public class SceneData : ScriptableObject {
	public List<Param> list = new List<Param>();

	[System.Serializable]
	public class Param {
		public string scene = string.Empty;
		public string place = string.Empty;
		//B1, F1, F2
		public string floor = string.Empty;
		public int place_no;
		public string decision_flg = string.Empty;
		public string room_name = string.Empty;
		//0なら平面、それ以外は360度
		public float camera_fov;
		public float camera_rotate;
		public string texture_name = string.Empty;
		public string touch_prefab = string.Empty;
		public string bgm_name = string.Empty;
		public float bgm_vol;
		public string event_key = string.Empty;
	}
}
