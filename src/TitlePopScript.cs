/*
 * Popup buttons: one stores the vibration setting in GameData, the other destroys the popup
 * itself.
 */
using UnityEngine;

/// <summary>
/// タイトルのポップアップ(ConfigPop、SharePop): 閉じる。ConfigPopではバイブレーションのON/OFFも
/// </summary>
public class TitlePopScript : MonoBehaviour {

	//バイブレーションのON/OFF
	public void PushVibrate(bool flg){
		GameData.GetInstance().IsVIBRATE = flg;
	}

	//ポップアップを閉じる
	public void PushClose(){
		Destroy(this.gameObject);
	}
}
