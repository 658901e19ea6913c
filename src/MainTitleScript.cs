using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class MainTitleScript : MonoBehaviour {
	//ミニゲーム
	[SerializeField] private GameObject MiniGameBtn;

	// Use this for initialization
	void Start () {
		//もしクリアしていなかったら、ミニゲームボタンはなくす
		if(GameData.GetInstance().ClearCount<1){
			MiniGameBtn.SetActive(false);
		}
	}

	//アニメーションを再生
	public void PushStart(){
		//アニメーターコンポーネントを手に入れて
		Animator animator = GetComponent<Animator>();
		//Anim_title_endという名前のアニメーションを最初から再生！
		animator.Play("Anim_title_end",0,0f);
	}

	//ゲームスタート
	public void StartGame(){
		//BGMを停止
		SoundController.GetInstance().StopEnvironmentalBGM();
		Destroy(GameObject.Find("TitleMain"));
		GameObject.Find("TitleManager").GetComponent<TitleController>().ActiveGameManager();
	}

	//ニューゲームポップアップを開く
	public void PushNewGame(){
		//ポップアップ開く
		GameObject drop = (GameObject)Instantiate(Resources.Load("Prefab/Title/NewGamePop"),Vector3.zero,Quaternion.identity);
		drop.name = "NewGamePop";
		drop.transform.SetParent(GameObject.Find("FullImgCanvas").transform,false);
	}

	//コンフィングポップアップを開く
	public void PushConfig(){
		//ポップアップ開く
		GameObject configPop = (GameObject)Instantiate(Resources.Load("Prefab/UI/ConfigPop"),Vector3.zero,Quaternion.identity);
		configPop.transform.SetParent(GameObject.Find("FullImgCanvas").transform,false);
		configPop.name = "ConfigPop";
	}

	//ポータルサイトへ
	public void PushPotalSite(){
		Application.OpenURL ("https://portal.example/portal/public/index/?from=horror");
	}

	//アチーブメント
	public void PushAchievement(){
		#if UNITY_ANDROID
		//もしログインしていなかったらログインする
		if(GooglePlayConnection.State != GPConnectionState.STATE_CONNECTED){
			//グーグルにログイン
			SA_Singleton<GooglePlayConnection>.Instance.Connect();
		}
		//アチーブメント開く
		SA_Singleton<GooglePlayManager>.Instance.ShowAchievementsUI();
		#endif
	}

	//シェアポップを開く
	public void PushShare(){
		//ポップアップ開く
		GameObject drop = (GameObject)Instantiate(Resources.Load("Prefab/Title/SharePop"),Vector3.zero,Quaternion.identity);
		drop.name = "SharePop";
		drop.transform.SetParent(GameObject.Find("FullImgCanvas").transform,false);
	}

	//アプリリンク
	public void PushLink(){
		#if UNITY_ANDROID
		//パッケージマネージャーからアクセスしている機種のマーケットで開く
		Application.OpenURL ("market://details?id=app.bratavex.mueitou2");
		#endif
	}

	//ミニゲームを開いた時
	public void OnMiniGame(){
		//ミニゲームを遊んだフラグ設定
		GoogleAnalyticsV4 googleAnalyticsV4 = GameObject.Find("GAv4").GetComponent<GoogleAnalyticsV4>();
		googleAnalyticsV4.LogEvent(new EventHitBuilder()
			.SetEventCategory("MiniGame")
			.SetEventAction("Play")
			.SetEventLabel("Start")
			.SetEventValue(1));

		GameData.GetInstance().SetMiniGameInitData();
		GlobalObject.LoadLevelWithString ("MiniGame","start");
	}

	//効果音の再生用
	public void PlaySE(string se_name){
		SoundController.GetInstance().PlaySEWithVolume(se_name,1f);
	}
}
