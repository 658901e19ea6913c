/*
 * Shows a floor map popup that cycles through three floors and starts a scene move when a place is
 * picked. now_floor_num indexes the floors as B1 = 0, F1 = 1 and F2 = 2, and GetFloorString maps
 * the index back to a prefab suffix. Each floor is a child named MAP_<floor>, so the prev and next
 * handlers can find it and destroy it before creating the next floor. MovePlace walks the place's
 * scenes from the highest key down and hands the first one with its decision flag set to the
 * interstitial ad.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

using UniRx;

using System;

public class MapScript : MonoBehaviour {

	//何階を開かれているのかの下から2、3、4
	private int B1; //1
	/// <summary>
	/// B1 keeps its default 0, so the three floors use indices 0 to 2, which the wrap checks below
	/// rely on. now_floor_num starts at F1 until Start reads the saved floor.
	/// </summary>
	private int now_floor_num = 1;
	//何階を開かれているのかの下から2、3、4
	private int F1 = 1; //2
	private int F2 = 2; //3

	// Use this for initialization
	void Start () {
		//フロアファイルのパスを取得する
		string map_floor = GameData.GetInstance().GetNowMapFloor();

		//今開いているフロアのマップを開いて
		GameObject floor = (GameObject)Instantiate(Resources.Load("Prefab/UI/MAP_" + map_floor),Vector3.zero,Quaternion.identity);
		floor.transform.SetParent(this.transform,false);
		floor.name = "MAP_" + map_floor;
		//今いるシーンのボタンは押せないように
		this.transform.FindChild ("MAP_" + map_floor + "/" + GameData.GetInstance ().GetNowPlaceKey ()).GetComponent<Button> ().interactable = false;

		// A floor string other than F1, F2 or B1 leaves now_floor_num at 1, which is F1.
		if (map_floor.Equals ("F1")) {
			now_floor_num = F1;
		} else if (map_floor.Equals ("F2")) {
			now_floor_num = F2;
		} else if (map_floor.Equals ("B1")) {
			now_floor_num = B1;
		}
	}

	//下にマップを下げる
	public void PushPrevButton(){
		// The current floor is removed by name before the index changes, because GetFloorString
		// reads now_floor_num.
		Destroy (this.transform.FindChild ("MAP_" + GetFloorString ()).gameObject);

		now_floor_num--;
		// Wraps downward: from B1 (0) the index becomes -1 and is set to 2, which is F2.
		if (now_floor_num < 0) {
			now_floor_num = 2;
		}
		CreateFloorPrefab ();
	}

	//上にマップを上げる
	public void PushNextButton(){
		Destroy (this.transform.FindChild ("MAP_" + GetFloorString ()).gameObject);

		now_floor_num++;
		// Wraps upward: from F2 (2) the index becomes 3 and is set to 0, which is B1.
		if (2 < now_floor_num) {
			now_floor_num = 0;
		}
		CreateFloorPrefab ();
	}

	//現在何階を開いているのかにとって
	private string GetFloorString(){
		if (F1 == now_floor_num)
			return "F1";
		if (F2 == now_floor_num)
			return "F2";
		if (B1 == now_floor_num)
			return "B1";
		// An index outside 0 to 2 would return empty, but the wrapping in both buttons keeps the
		// index in range.
		return string.Empty;
	}

	//現在の階を開く
	private void CreateFloorPrefab(){
		string map_floor = GetFloorString ();

		//最初に開かれてる階を作る
		GameObject floor = (GameObject)Instantiate(Resources.Load("Prefab/UI/MAP_" + map_floor),Vector3.zero,Quaternion.identity);
		floor.transform.SetParent(this.transform,false);
		// Unlike Start, the check below disables the current-place button only when this floor
		// contains it, because the lookup is null on other floors.
		floor.name = "MAP_" + map_floor;
		//もし今いるオブジェクトがあったら
		if (null != this.transform.FindChild ("MAP_" + map_floor + "/" + GameData.GetInstance ().GetNowPlaceKey ())) {
			//今いるシーンのボタンは押せないように
			this.transform.FindChild ("MAP_" + map_floor + "/" + GameData.GetInstance ().GetNowPlaceKey ()).GetComponent<Button> ().interactable = false;
		}
	}

	//場所の移動ポップアップが出現する
	public void MovePlace(string place_name){
		//移動できるシーンのデータを持ってきて、
		Dictionary<int,string> place_array = GameData.GetInstance().GetPlaceSceneArray(place_name);
		//日時配列の入れ物
		var keys = new List<int> (place_array.Keys);
		//keysを０〜にして、小さい順に並べ替え
		keys.Sort();
		//大きい順に変える
		keys.Reverse();

		//もしトップページから開かれていたら、
		if (String.Empty == GameData.GetInstance ().DiagnosisPlace) {
			//場所を指定している
			GameData.GetInstance ().DiagnosisPlace = place_name;
		}
		//場所を指定してアクセス
		foreach (int key in keys) {
			//移動できるシーンのフラグがあったら、
			if (GameData.GetInstance ().IsSceneDecisionFlg (place_array [key])) {
				//移動する場所を移動する場所の定まっている場所に入れて
				GameData.GetInstance().SceneString = place_array[key];
				//アドフリくんインタースペースが表示するスクリプトがついているスクリプトに入っていって
				GameObject.Find ("AdfurikunUtility").GetComponent<AdfrikunScript> ().ShowAdfurikunIntersAd (1);
				//移動できる場所があったから終了
				return;
			}
		}
	}

	//指定した場所へ移動する
	private void MoveScene(string scene_name){
		//配置ポップを出してー
		SoundController.GetInstance().PlaySEWithVolume("28",1f);
		//移動するシーン
		GameData.GetInstance().SceneString = scene_name;
		//指定した位置へ移動してー
		GlobalObject.LoadLevelWithString ("test","game");
	}

	//ポップアップを閉じる
	public void CloseMapPopup(){
		GameObject.Find ("Canvas").GetComponent<UIController>().ClosePopup(true);
	}

	//効果音の再生用
	public void PlaySE(string se_name){
		SoundController.GetInstance().PlaySEWithVolume(se_name,1f);
	}
}
