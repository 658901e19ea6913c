/*
 * Hides the message only while CanPushUIFlg allows UI presses.
 */
using UnityEngine;

public class MessageScript : MonoBehaviour {
	//メッセージを消す
	public void NotActiveMessage(){
		//ポップが表示中は勝手に消えないように
		if (GameData.GetInstance ().CanPushUIFlg) {
			this.gameObject.SetActive (false);
		}
	}
}
