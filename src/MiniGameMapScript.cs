/*
 * Builds the mini-game map from one prefab per floor; when a place is chosen, it sets the
 * mini-game scene and reloads MiniGame with "map" as the passed string.
 */
using UnityEngine;

/// <summary>
/// ミニゲームのマップ: 全フロアを表示し、選んだ場所のシーンへ移動する
/// </summary>
public class MiniGameMapScript : MonoBehaviour {
	private static readonly string[] FLOORS = { "B1", "F1", "F2" };

	// Use this for initialization
	void Start () {
		foreach (string map_floor in FLOORS) {
			GameObject floor = (GameObject)Instantiate(Resources.Load("Prefab/UI/MAP_" + map_floor), Vector3.zero, Quaternion.identity);
			floor.transform.SetParent(this.transform, false);
			floor.name = "MAP_" + map_floor;
		}
	}

	//場所のシーン(place_noが一番大きいもの)へ移動
	public void MovePlace(string place_name){
		SceneData.Param move = null;
		foreach (SceneData.Param param in GameData.GetInstance().GetMiniGameSceneDic().Values) {
			// Keeps the row with the largest place_no: with place_no 1 and 3, the scene of 3 is
			// chosen, and on a tie the earlier row stays.
			if (param.place.Equals(place_name) && (null == move || move.place_no < param.place_no)) {
				move = param;
			}
		}
		//ミニゲームのシーンがない場所
		if (null == move) {
			return;
		}
		GameData.GetInstance().MGameSceneString = move.scene;
		//タイマーはそのまま進める
		GlobalObject.LoadLevelWithString("MiniGame", "map");
	}
}
