/*
 * Runs the item popup: it lays out one icon per owned item, shows the detail of a picked item,
 * equips it, and runs a two-step combine flow. Three fields carry state between the button
 * handlers: select_item_key is the picked item, match_item_key is the first item of a combine, and
 * isUse tells use mode from combine mode, so most handlers branch on it. PushItemMatch in use mode
 * moves the pick into match_item_key and enters combine mode. Later picks in SelectItem fill the
 * result slot, and a second PushItemMatch checks the pair with GameData. PushItemUse either equips
 * the pick or leaves combine mode.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

/// <summary>
/// Icons are children of ItemListBack named by item key, which is how the lookups on ItemListBack
/// reach them. CreateItemIcon places them five to a row at x = -264 + 131*(n%5), y = 67 -
/// 130*(n/5), so the seventh owned item (n = 6) lands at (-133, -63). Item sprites are searched
/// first in the img/item/item sheet and then in img/item/item2 when that sheet has no match. Icons
/// use the name icon_&lt;key&gt;, while detail and combine images use the bare key.
/// </summary>
public class ItemScript : MonoBehaviour {
	//アイテムボタンが押された
	[SerializeField] private GameObject ItemListBack;

	//アイテムのポップアップのボックス
	[SerializeField] private GameObject ItemBtn;

	//アイテム詳細Prefab
	[SerializeField] private GameObject ItemDetail;

	//アイテム組み合わせPrefab
	[SerializeField] private GameObject MatchDetail;

	//組み合わせ完成
	[SerializeField] private GameObject MatchEnd;

	//アイテム詳細を開く時に選んでいるアイテムのキー
	private string select_item_key = string.Empty;

	//アイテム組み合わせPrefab内の詳細の前のアイテム
	private string match_item_key = string.Empty;

	//使うか組み合わせるがどっちかのフラグ
	private bool isUse = true;

	// Use this for initialization
	void Start () {
		//アイテムのアイコンを表示してしていく
		CreateItemIcon ();

		//もし前のシーンでアイテムをセットしていたら
		if (String.Empty != GameData.GetInstance ().SetItem) {
			//プレイヤーが持っているアイテムを使用しているマークの場所へ
			GameObject setItem = ItemListBack.transform.FindChild (GameData.GetInstance ().SetItem).gameObject;
			// This must run after CreateItemIcon, because it finds the icon by the key stored in
			// SetItem, and icons only carry their key as a name once they are created.
			setItem.GetComponent<ItemIconScript>().PushItemIcon();
		}
	}

	//アイテムを画面内に表示
	private void CreateItemIcon(){
		//所持数化
		int item_no = 0;

		//アイテムの所持フラグを持つDictionaryを取得
		Dictionary<string, bool> itemDic = GameData.GetInstance ().GetItemDic ();

		//key一つづつ回していく
		foreach (string key in itemDic.Keys) {
			//もしフラグがTrueなら
			if (itemDic [key]) {
				//アイコンのPrefab
				GameObject ItemIcon = (GameObject)Instantiate (Resources.Load ("Prefab/ItemIcon"),Vector3.zero,Quaternion.identity);
				//アイテム一覧ボックスにアイコンをペアレントする
				ItemIcon.transform.SetParent (ItemListBack.transform,false);
				//アイテム欄のアイテムたちの画像パス
				Sprite[] itemImgs = Resources.LoadAll<Sprite>("img/item/item");

				//もしimg/item/itemの中にアイテムのKeyの画像がなければ
				if (null == Array.Find (itemImgs, sprite => sprite.name.Equals ("icon_" + key))) {
					//img/item/item2の画像を参照する
					itemImgs = Resources.LoadAll<Sprite>("img/item/item2");
				}

				//アイテムの一覧のブロックにアイテムの画像を入れる
				ItemIcon.GetComponent<Image>().sprite = Array.Find (itemImgs, sprite => sprite.name.Equals ("icon_" + key));

				//座標決め・・・
				TransformExtension.SetLocalPosition(ItemIcon.GetComponent<RectTransform>(),(-264 + 131 * (item_no% 5)), (67 - (item_no/ 5) * 130));

				//アイコンにアイテムのキーを登録
				ItemIcon.name = key;

				//所持数増やし
				item_no++;
			}
		}
	}

	//アイテムを選択した時の処理
	public void SelectItem(string item_name){
		//アイテム組み合わせ完成画面を閉じる
		MatchEnd.SetActive (false);

		//もし選んでいたアイテムがあれば
		if (String.Empty != select_item_key) {
			//選択れていたアイテムの選択フレームを戻す
			ItemListBack.transform.FindChild (select_item_key).GetComponent<Image>().color = new Color (1, 1, 1, 1);
		}

		//もし選んだアイテムが今選んでいたアイテムだったら、アイテムの選択を解除する
		if (item_name.Equals (select_item_key)) {
			//アイテム詳細画面から入っているのなら
			if (isUse) {
				//アイテム詳細画面から入っているのなら
				select_item_key = String.Empty;
				//もしアイテムをセットしていたらセットして物を解除
				GameData.GetInstance ().SetItem = String.Empty;
				//アイテム詳細情報を閉じる
				ItemDetail.SetActive (false);
				// Tapping the already picked item in use mode deselects it. The key is cleared,
				// SetItem is emptied so nothing stays equipped, and the detail and button panels
				// close. The old highlight was already reset to white above, before the key was
				// compared.
				ItemBtn.SetActive (false);
			} else {//アイテム組み合わせから入っているのなら
				//今見ているアイテムを組み合わせのアイテムにするのをFalse
				select_item_key = String.Empty;
				//組み合わせの詳細を消す
				MatchDetail.transform.FindChild ("After/Image").GetComponent<Image>().enabled = false;
				// In combine mode, a repeated tap on the picked second item clears it and hides
				// the result image, result name and hint text. The Match button is then disabled,
				// so PushItemMatch cannot run without a second item.
				MatchDetail.transform.FindChild ("After/Text").GetComponent<Text>().enabled = false;
				MatchDetail.transform.FindChild ("Text").GetComponent<Text>().enabled = false;
				//組み合わせボタンを押せなくする
				ItemBtn.transform.FindChild ("Match").GetComponent<Button>().interactable = false; 
			}
		} else {
			//選んだアイテムのキーを登録する
			select_item_key = item_name;
			//アイテム詳細からのアイテム選択なら
			if (isUse) {
				//アイテム詳細とボタンを表示させる
				ItemDetail.SetActive (true);
				// A new pick in use mode opens both panels and fills the image, description and
				// name from GameData. The Match button is enabled so that this item can start a
				// combine.
				ItemBtn.SetActive (true);

				//使うボタンを使うにする
				Sprite[] uiImgs = Resources.LoadAll<Sprite>("img/ui");
				// The Use button art is reset here because PushItemMatch swaps it to the item_back
				// image when it enters combine mode.
				ItemBtn.transform.FindChild("Use").GetComponent<Image>().sprite = Array.Find (uiImgs, sprite => sprite.name.Equals ("item_button_use"));

				//アイテム欄のアイテムたちの画像パス
				Sprite[] itemImgs = Resources.LoadAll<Sprite>("img/item/item");

				//もしimg/item/itemの中にアイテムのKeyの画像がなければ
				if (null == Array.Find (itemImgs, sprite => sprite.name.Equals (item_name))) {
					//img/item/item2の画像を参照する
					itemImgs = Resources.LoadAll<Sprite>("img/item/item2");
				}

				//アイテム詳細の画像
				ItemDetail.transform.FindChild("Image").GetComponent<Image>().sprite = Array.Find (itemImgs, sprite => sprite.name.Equals (item_name));

				//アイテム詳細の説明文
				ItemDetail.transform.FindChild("Text").GetComponent<Text>().text = GameData.GetInstance().GetItemDetailContext(item_name);

				//アイテム詳細の名前
				ItemDetail.transform.FindChild("Name").GetComponent<Text>().text = GameData.GetInstance().GetItemDetailName(item_name);

				//組み合わせボタンを押せるようにする
				ItemBtn.transform.FindChild("Match").GetComponent<Button>().interactable = true; 
			} else {//アイテム組み合わせからアイテムを選択した場合
				//組み合わせしようとしているアイテムの詳細の説明文を非表示にする
				MatchDetail.transform.FindChild("Text").GetComponent<Text>().enabled = false;

				//もし選らんだアイテムが組み合わせしようとしているアイテムと同じなら
				if (match_item_key.Equals (select_item_key)) {
					//選んだアイテムの情報をなくす
					select_item_key = String.Empty;
					//組み合わせの詳細を消す
					MatchDetail.transform.FindChild ("After/Image").GetComponent<Image>().enabled = false;
					// select_item_key already holds the new pick, so this branch runs when the
					// second pick is the first combine item itself. For example, with A as the
					// first item, tapping A in combine mode clears the pick instead of showing it
					// and disables Match.
					MatchDetail.transform.FindChild ("After/Text").GetComponent<Text>().enabled = false;
					MatchDetail.transform.FindChild ("Text").GetComponent<Text>().enabled = false;
					//組み合わせボタンを押せなくする
					ItemBtn.transform.FindChild ("Match").GetComponent<Button>().interactable = false; 
				} else {
					//組み合わせボタンを押せるようにする
					ItemBtn.transform.FindChild("Match").GetComponent<Button>().interactable = true; 

					//アイテム欄のアイテムたちの画像パス
					Sprite[] itemImgs = Resources.LoadAll<Sprite>("img/item/item");

					//もしimg/item/itemの中にアイテムのKeyの画像がなければ
					if (null == Array.Find (itemImgs, sprite => sprite.name.Equals (select_item_key))) {
						//img/item/item2の画像を参照する
						itemImgs = Resources.LoadAll<Sprite>("img/item/item2");
					}

					//選んだアイテムの画像を作る場所に入れる
					MatchDetail.transform.FindChild ("After/Image").GetComponent<Image>().sprite = Array.Find (itemImgs, sprite => sprite.name.Equals (select_item_key));

					//選んだアイテムを表示するためにActiveをtrueにする
					MatchDetail.transform.FindChild ("After/Image").GetComponent<Image>().enabled = true; 

					//選んだアイテムの名前を作る場所に選んだアイテムの名前をいれる
					MatchDetail.transform.FindChild ("After/Text").GetComponent<Text>().text = GameData.GetInstance ().GetItemDetailName(select_item_key); 

					//選んだアイテムの名前を表示するためにActiveをtrueにする
					MatchDetail.transform.FindChild ("After/Text").GetComponent<Text>().enabled = true;
				}
			}
		}
	}

	//使うボタン、または組み合わせ中の戻るボタンを押した時の処理
	public void PushItemUse(){
		//もし使うを押したら
		if (isUse) {
			//使うマークを選んでいたアイテムにする
			GameData.GetInstance().SetItem = select_item_key;
			//ポップアップを閉じる
			this.CloseItemPopup ();
		} else {
			//UI関係の画像が入っているパス
			Sprite[] uiImgs = Resources.LoadAll<Sprite>("img/ui");
			//アイテム詳細の使う、戻るボタンを使うにする
			ItemBtn.transform.FindChild("Use").GetComponent<Image>().sprite = Array.Find (uiImgs, sprite => sprite.name.Equals ("item_button_use"));
			//アイテム組み合わせを消す
			MatchDetail.SetActive(false);
			//アイテムの選択ボタンを消す
			ItemBtn.SetActive (false);

			//もし選ばれているアイテムがあるなら
			if (String.Empty != select_item_key) {
				//アイテムに張っていたフレームをなくす
				ItemListBack.transform.FindChild (select_item_key).GetComponent<Image>().color = new Color (1, 1, 1, 1);
			}

			//選んでいるアイテムをなくし、アイテム組み合わせをする前に選んだアイテムを選び直す(同じキーだと選択の解除になるため)
			select_item_key = String.Empty;
			//使うフラグがTrue
			isUse = true;
			//アイテムを選択をする
			SelectItem (match_item_key);
			//アイテム組み合わせの対象アイテムをなくす
			match_item_key = string.Empty;
		}
	}

	//ポップアップを閉じる
	public void CloseItemPopup(){
		//もしアイテムを使用中にしていたら
		if (!GameObject.Find ("Canvas").GetComponent<UIController> ().SetUserItemIcon ()) {
			//もしメニューから開かれていませんでしたら
			GameObject.Find ("Canvas").GetComponent<UIController> ().ClosePopup(true);
		} else {
			//メニューから開かれていました
			GameObject.Find ("Canvas").GetComponent<UIController> ().ClosePopup(false);
		}
	}

	//アイテムの詳細画面で組み合わせを押した時の処理
	public void PushItemMatch(){
		//組み合わせ選択画面で組み合わせを押した時の処理
		if (isUse) {
			//前のアイテムに今のアイテムを入れる
			match_item_key = select_item_key;
			//今のアイテムをなくす
			select_item_key = String.Empty;

			//完成のアイテムを出さないようにする
			ItemBtn.transform.FindChild ("Match").GetComponent<Button>().interactable = false;
			//アイテムの詳細を消す
			ItemDetail.SetActive(false);
			//アイテムの組み合わせを出す
			MatchDetail.SetActive(true);

			//アイテム欄のアイテムたちの画像パス
			Sprite[] itemImgs = Resources.LoadAll<Sprite>("img/item/item");

			//もしimg/item/itemの中にアイテムのKeyの画像がなければ
			if (null == Array.Find (itemImgs, sprite => sprite.name.Equals (match_item_key))) {
				//img/item/item2の画像を参照する
				itemImgs = Resources.LoadAll<Sprite>("img/item/item2");
			}

			//場所に画像を入れる
			MatchDetail.transform.FindChild ("Before/Image").GetComponent<Image>().sprite = Array.Find (itemImgs, sprite => sprite.name.Equals (match_item_key));

			//場所にテキストを入れる
			MatchDetail.transform.FindChild ("Before/Text").GetComponent<Text>().text = GameData.GetInstance().GetItemDetailName(match_item_key);
			//完成したアイテムの表示を消す
			MatchDetail.transform.FindChild ("After/Image").GetComponent<Image>().enabled = false;
			//完成したアイテムのテキストを消す
			MatchDetail.transform.FindChild ("After/Text").GetComponent<Text>().enabled = false;
			//説明文を消す
			MatchDetail.transform.FindChild("Text").GetComponent<Text>().enabled = false;

			//UI関係の画像が入っているパス
			Sprite[] uiImgs = Resources.LoadAll<Sprite>("img/ui");
			//アイテム詳細の使う、戻るボタンを戻るにする
			ItemBtn.transform.FindChild("Use").GetComponent<Image>().sprite = Array.Find (uiImgs, sprite => sprite.name.Equals ("item_back"));
			//使うフラグをFalse
			isUse = false;
		} else {//完成させる時

			//合わせるアイテムを出す
			String itemKey = GameData.GetInstance ().GetMatchItemKey (match_item_key);
			//もしMatchItemsにアイテムKeyが入っていたら
			if (null != itemKey && String.Empty != itemKey) {
				//もし組み合わせようしているアイテムが前のアイテムに一致していたら
				if (itemKey.Equals (select_item_key)) {
					//完成アイテムのキーを持ってくる
					String matched_item = GameData.GetInstance ().GetMatchedItemName (match_item_key);
					//完成アイテムを取得したことにする
					GameData.GetInstance().SetItemGet(matched_item);
					//完成アイテムをセットする
					GameData.GetInstance().SetItem = matched_item;
					//もし使った選んでいたアイテムが消えるアイテムだったら組み合わせて使われてしまうから
					if (GameData.GetInstance ().isDeleteMatchedItem (select_item_key)) {
						// Reached only when GetMatchItemKey(first item) is non-empty and equals
						// the second pick; otherwise only the hint Text under MatchDetail is shown
						// and nothing changes. On success, the result is granted and equipped.
						// Each input is then removed only if isDeleteMatchedItem says so, and the
						// two checks are independent, so none, one or both can vanish. Deleting
						// before the icons are rebuilt below keeps removed items out of the new
						// grid.
						GameData.GetInstance ().DeleteItem (select_item_key);
					}
					//もし組み合わした方が消えるアイテムだったら消してしまう
					if (GameData.GetInstance ().isDeleteMatchedItem (match_item_key)) {
						// match_item_key still holds the first item here; it is cleared only near
						// the end of this branch.
						GameData.GetInstance ().DeleteItem (match_item_key);
					}
					//もしアイテム組み合わせでイベントが関わる組み合わせだったら、イベントを開く
					String matchEvent = GameData.GetInstance ().GetMatchItemEvent (match_item_key);
					// A combine event starts only when GetMatchItemEvent returns a non-empty name,
					// and SetEvent must come before StartEvent. Afterwards the grid is rebuilt,
					// and the new item is highlighted and selected through SelectItem. MatchEnd is
					// shown only after that call, because SelectItem hides it first. SetItem is
					// emptied last, so the result is not left equipped even though it was set
					// above.
					if (null != matchEvent && String.Empty != matchEvent) {
						//アイテム組み合わせのイベント登録
						GameObject.Find("Manager").GetComponent<EventController>().SetEvent(matchEvent, false);
						//アイテム組み合わせのイベントを開始させます
						GameObject.Find("Manager").GetComponent<EventController>().StartEvent();
					}

					//ポップ
					SoundController.GetInstance().PlaySEWithVolume("113", 1f);

					//詳細消してー
					MatchDetail.SetActive(false);
					//使うボタンを消してー
					ItemBtn.SetActive(false);
						
					//アイテム欄のアイテムたちの画像パス
					Sprite[] itemImgs = Resources.LoadAll<Sprite>("img/item/item");

					//もしimg/item/itemの中にアイテムのKeyの画像がなければ
					if (null == Array.Find (itemImgs, sprite => sprite.name.Equals (matched_item))) {
						//img/item/item2の画像を参照する
						itemImgs = Resources.LoadAll<Sprite>("img/item/item2");
					}

					//完成ファイルアイコンをつくるー
					MatchEnd.transform.FindChild("Image").GetComponent<Image>().sprite = Array.Find (itemImgs, sprite => sprite.name.Equals (matched_item));

					//完成テキストを作るー
					MatchEnd.transform.FindChild("Text").GetComponent<Text>().text = GameData.GetInstance ().GetItemDetailName (matched_item) + "ができた";

					//完成テキスト(左に表示)を作るー
					MatchEnd.transform.FindChild("Name").GetComponent<Text>().text = GameData.GetInstance ().GetItemDetailName (matched_item);

					//今あるアイコンを全消しー
					ItemListBack.BroadcastMessage("DestroyIcon", SendMessageOptions.DontRequireReceiver);
					//新しいのいがいがーるアイテムをつくるー
					CreateItemIcon();

					//使うフラグをTrueーー
					isUse = true;

					//完成ファイルをしてー
					ItemListBack.transform.FindChild(matched_item).GetComponent<Image>().color = new Color(0.5f,0.5f,0.5f,1f);

					//完成ファイルを押した状態にする
					SelectItem(matched_item);

					//完成画面出してー
					MatchEnd.SetActive(true);

					//完成したアイテムの場所にしてーー
					select_item_key = matched_item;

					//アイテム塗立の選んだアイテムをなくすー
					match_item_key = string.Empty;

					//配置しているアイテムがなくなったから
					GameData.GetInstance().SetItem = String.Empty;
				} else {
					//完成させません
					MatchDetail.transform.FindChild("Text").GetComponent<Text>().enabled = true;
				}
			} else {
				//完成させません
				MatchDetail.transform.FindChild("Text").GetComponent<Text>().enabled = true;
			}
		}
	}

	//アイテム組み合わせポップアップからアイテム使用ポップアップへ戻る
	public void PushBackInMatch(){
		//アイテム組み合わせポップアップが戻ってきた
		//アイテム詳細ポップアップが閉じた
		ItemDetail.SetActive(false);

		//アイテム組み合わせポップアップを閉じた
		MatchDetail.SetActive(false);

		//アイテム詳細の使う、止めるポップアップを開いた
		ItemBtn.SetActive(true);

		//アイテム組み合わせ完成ポップアップが閉じた
		MatchEnd.SetActive(false);

		//アイテムの選択をなくした
		SelectItem(String.Empty);
	}

	//効果音の再生用
	public void PlaySE(string se_name){
		// Plays the named sound effect at volume 1, passing the name straight to SoundController.
		SoundController.GetInstance().PlaySEWithVolume(se_name,1f);
	}
}
