/*
 * Sets IsAds in GameData and then shows an interstitial ad, passing a callback that moves the map
 * to GameData.SceneString.
 */
using UnityEngine;

/// <summary>
/// インタースティシャル広告: 閉じたら選んだシーン(GameData.SceneString)へ移動する
/// </summary>
public class AdfrikunScript : MonoBehaviour {

	public void ShowAdfurikunIntersAd(int index){
		//広告から戻った時にオーブを出さないように
		GameData.GetInstance().IsAds = true;
		AdSdk.InterstitialAd.Show(index, () => {
			//マップの移動処理へ
			GameObject.Find("Canvas").GetComponentInChildren<MapScript>().SendMessage("MoveScene", GameData.GetInstance().SceneString);
		});
	}
}
