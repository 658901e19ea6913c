/*
 * Routes the loading scene onward: "minigame" re-enables UI and touch and loads MiniGame, while
 * any other parameter re-enables UI and loads the title.
 */
using UnityEngine;

public class LoadScript : MonoBehaviour {

	void Start () {
		string start = GlobalObject.getInstance().StringParam;
		//ミニゲームからタイトルへ続くシーンの遷移だったら
		if (start.Equals ("minigame")) {
			GameData.GetInstance().CanPushUIFlg = true;
			GameData.GetInstance().CanTouchFlg = true;
			GlobalObject.LoadLevelWithString ("MiniGame","start");
		} else {
			GameData.GetInstance().CanPushUIFlg = true;
			GlobalObject.LoadLevelWithString ("test","title");
		}
	}
}
