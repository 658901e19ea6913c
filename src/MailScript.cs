/*
 * Shows a mail popup whose text is chosen by a saved counter that advances on each display.
 * Closing plays an animation, and DestroyObject restores touch and UI input before removing the
 * popup.
 */
using UnityEngine;
using UnityEngine.UI;

using UniRx;


public class MailScript : MonoBehaviour {
	//テキスト
	[SerializeField] private GameObject Text;

	// Use this for initialization
	void Start () {
		//アニメーターコンポーネントを手に入れて
		Animator animator = GetComponent<Animator>();
		//Anim_mail_inという名前のアニメーションを最初から再生！
		animator.Play("Anim_mail_in", 0, 0f);

		int mail_no = GameData.GetInstance().MailNo;

		if (mail_no == 0) {
			Text.GetComponentInChildren<Text> ().text = "うしろ";
		} else if (mail_no == 1) {
			Text.GetComponentInChildren<Text> ().text = "みつけた";
		} else if (mail_no == 2) {
			Text.GetComponentInChildren<Text> ().text = "どこにいる";
		} else if (mail_no == 3) {
			Text.GetComponentInChildren<Text> ().text = "まってまって";
		} else if (mail_no == 4) {
			Text.GetComponentInChildren<Text> ().text = "ゆ　　　び";
			// The fifth message, with the counter at 4, also submits achievement "15" through
			// EventController.
			GameObject.Find ("Manager").GetComponent<EventController> ().SubmitAchievementInNotEvent ("15");
		}
		// The counter keeps rising past 4. Any value above 4 matches no branch, so for example the
		// sixth showing (mail_no 5) assigns no text.
		mail_no++;
		GameData.GetInstance().MailNo = mail_no;
	}
		

	//閉じるアニメーションをするように
	public void PushMail(){
		Text.SetActive (false);
		//アニメーターコンポーネントを手に入れて
		Animator animator = GetComponent<Animator>();
		//Anim_mail_closeという名前のアニメーションを最初から再生！
		animator.Play("Anim_mail_close", 0, 0f);
	}

	//ポップを閉じる処理
	public void DestroyObject(){

		Debug.Log ("DestroyObject");

		//ポップ表示中にタッチしても平気に
		GameData.GetInstance().CanTouchFlg = true;
		//ポップ表示中にUIを押しても平気に
		GameData.GetInstance().CanPushUIFlg = true;
		Destroy (this.gameObject);
	}

	//ポップ音のSE
	public void PlaySE(string se_name){
		SoundController.GetInstance().PlaySEWithVolume(se_name,1f);
	}

	//バイブレーション起こす効果音でバイブレーションを起こす
	public void VibrateEvent(float time){
		//もしバイブレーションがOFFなら起こさない
		if(!GameData.GetInstance().IsVIBRATE) return;

		//ちっちゃいバイブレーションをします
		Handheld.Vibrate ();
		//でかいバイブレーションをします
		VibrateScript.vibrate (5);
	}
}
