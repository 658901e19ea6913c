/*
 * Drives the game screen's header: it shows or hides the header and the map button, and draws the
 * item in use on the item button. It also opens the item or map popup from a prefab under
 * Prefab/UI. Only one popup is tracked, in OpenPopup. Opening needs GameData's CanPushUIFlg and
 * sets CanTouchFlg to false. ClosePopup sets CanTouchFlg back to true 0.1 seconds later, so
 * touches stay blocked while a popup is up.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using UniRx;

/// <summary>
/// ゲーム画面のUI(Canvas): ヘッダー、マップボタン、使用中アイテムのアイコン、ヘッダーから開くポップアップ
/// </summary>
public class UIController : MonoBehaviour {
	//ポップアップを閉じる時の効果音
	private const string CLOSE_SE = "27";

	private GameObject OpenPopup;     //今開いているポップアップ

	//ヘッダーを表示
	public void DisplayHeader(){
		transform.FindChild("Header").gameObject.SetActive(true);
	}

	//ヘッダーを非表示
	public void NotActive(){
		transform.FindChild("Header").gameObject.SetActive(false);
	}

	//マップボタンを非表示
	public void UndisplayMapButton(){
		transform.FindChild("Header/MapBtn").gameObject.SetActive(false);
	}

	//マップボタンを押せるか
	public void ChangeMapBtn(bool flg){
		transform.FindChild("Header/MapBtn").GetComponent<Button>().interactable = flg;
	}

	public void UpdateUI(string key){
		if (key.Equals("map")) {
			//マップを手に入れていたらマップボタンを表示
			transform.FindChild("Header/MapBtn").gameObject.SetActive(GameData.GetInstance().GetEventFlg("FLG_STAFF_ROOM_MAP"));
		} else {
			SetUserItemIcon();
		}
	}

	//使用中のアイテムをアイテムボタンに表示、使用中ならtrue
	public bool SetUserItemIcon(){
		Image icon = transform.FindChild("Header/ItemBtn/Icon").GetComponent<Image>();
		string item = GameData.GetInstance().SetItem;
		// An empty SetItem means no item is in use: the icon is hidden and no sprite sheet is
		// loaded.
		if (String.Empty == item) {
			icon.enabled = false;
			return false;
		}
		Sprite[] itemImgs = Resources.LoadAll<Sprite>("img/item/item");
		// Icon sprites carry the item id with an icon_ prefix. The second sheet is loaded only
		// when the first lacks that name. A name missing from both leaves a null sprite on an
		// enabled icon.
		if (null == Array.Find(itemImgs, sprite => sprite.name.Equals("icon_" + item))) {
			itemImgs = Resources.LoadAll<Sprite>("img/item/item2");
		}
		icon.sprite = Array.Find(itemImgs, sprite => sprite.name.Equals("icon_" + item));
		icon.enabled = true;
		return true;
	}

	//アイテムボタン
	public void OnItem(){
		OpenHeaderPopup("ItemPop");
	}

	//マップボタン
	public void OnMap(){
		OpenHeaderPopup("MapPop");
	}

	//ポップアップが開いているか
	public bool isOpenUI(){
		return null != OpenPopup;
	}

	//開いたポップアップを消す
	public void ClosePopup(bool isSE){
		//開いていなければタッチもそのまま(イベント開始時など)
		if (null == OpenPopup) {
			return;
		}
		Destroy(OpenPopup);
		OpenPopup = null;

		if (isSE) {
			SoundController.GetInstance().PlaySEWithVolume(CLOSE_SE, 1f);
		}

		//ちょっち時間遅らせて
		Observable.Timer(TimeSpan.FromSeconds(0.1f)).Subscribe(_ => {
			GameData.GetInstance().CanTouchFlg = true;
		});
	}

	//ポップアップは1つだけ、開いていたら閉じる
	private void OpenHeaderPopup(string popup_name){
		//UI触れないなら帰る
		if (!GameData.GetInstance().CanPushUIFlg) {
			return;
		}
		// Pressing either header button while any popup is open closes that popup instead of
		// opening another.
		if (null != OpenPopup) {
			ClosePopup(true);
			return;
		}

		//とりあえずタッチ不可に
		GameData.GetInstance().CanTouchFlg = false;

		//ポップアップの生成
		GameObject go = (GameObject)Instantiate(Resources.Load("Prefab/UI/" + popup_name), Vector3.zero, Quaternion.identity);
		go.name = popup_name;
		go.transform.SetParent(transform, false);
		OpenPopup = go;
	}
}
