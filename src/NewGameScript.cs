/*
 * Handles the new-game confirmation. Yes resets the save data, the free magatama data and the
 * background, then starts the game; no just closes the popup.
 */
using UnityEngine;
using UnityEngine.UI;

using UniRx;
using System;

public class NewGameScript : MonoBehaviour {
	//最初からはじめるを押したとき
	public void PushBtn(bool flg){
		if (flg == true) {
			GameData.GetInstance().AllInit();
			GameData.GetInstance().InitFreeMagatamaData();
			GameObject.Find("TitleManager").GetComponent<TitleController>().SetBackground();
			// A 0.5 second UniRx timer delays StartGame, which then destroys the title and this
			// popup.
			Observable.Timer(TimeSpan.FromSeconds(0.5))
				.Subscribe(_ => {
					this.StartGame();
					});
		} else {
			Destroy (this.gameObject);
		}
	}


	void StartGame(){
		//BGMを停止
		SoundController.GetInstance().StopEnvironmentalBGM();
		Destroy(GameObject.Find("TitleMain"));
		GameObject.Find("TitleManager").GetComponent<TitleController>().ActiveGameManager();
		Destroy(this.gameObject);
	}


	//効果音の再生用
	public void PlaySE(string se_name){
		SoundController.GetInstance().PlaySEWithVolume(se_name,1f);
	}
}
