/*
 * Runs table-driven scene events and builds each scene's UI, sound and input state. On start it
 * loads the event table, sets up the scene from its SceneData row, and may launch that scene's own
 * event. An event is the set of table rows sharing one key, numbered by step: SetEvent gathers
 * them into event_dic, StartEvent dispatches the current step by its content type, and most
 * handlers end by calling SetEventNo, which increments the step and dispatches again. Steps that
 * wait resume later from Update's message countdown or from UniRx timers. The GameData flags
 * CanTouchFlg and CanPushUIFlg gate player input and are locked and released across these steps,
 * and a random countdown can spawn an interrupting prefab.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

/// <summary>
/// イベントコントローラー
/// </summary>
public class EventController : MonoBehaviour
{
	/// <summary>
	/// The data.
	/// </summary>
	EventData data;
	
	/// <summary>
	/// The event_list_data.
	/// </summary>
	EventNameData event_list_data;
	
	/// <summary>
	/// The event_dic.
	/// </summary>
	private Dictionary<int, EventData.Param> event_dic = new Dictionary<int, EventData.Param> ();
	
	/// <summary>
	/// The event_key.
	/// </summary>
	string event_key = string.Empty;
	
	/// <summary>
	/// The event_context_no.
	/// </summary>
	int event_context_no = 1;
	
	/// <summary>
	/// The message.
	/// </summary>
	[SerializeField] GameObject Message;
	
	/// <summary>
	/// The full image.
	/// </summary>
	[SerializeField] GameObject FullImage;

	/// <summary>
	/// The full image backbtn.
	/// </summary>
	[SerializeField] GameObject FullImageBackBtn;
	
	/// <summary>
	/// The item.
	/// </summary>
	[SerializeField] GameObject Item;
	
	/// <summary>
	/// The ui camera.
	/// </summary>
	[SerializeField] UnityEngine.GameObject UICamera;
	
	/// <summary>
	/// The is rotate camera.
	/// </summary>
	bool isRotateCamera;
	
	/// <summary>
	/// The msg_sec.
	/// </summary>
	int msg_sec = -1;
	
	/// <summary>
	/// The timeleft.
	/// </summary>
	float timeleft;
	
	/// <summary>
	/// Seconds left before the random interrupt. RandomEvent sets it to between 60 and 150, and
	/// Update counts it down and sets -1 when it fires so it fires once. Nothing here re-arms it,
	/// so there is at most one interrupt per Start.
	/// </summary>
	private float event_sec = 0;

	/// <summary>
	/// Found by object name in Start before SetScnene runs, which matters because SetScnene logs
	/// the screen through it; it is also used when achievements are submitted.
	/// </summary>
	GoogleAnalyticsV4 analytics;

	// Use this for initialization
	void Start ()
	{
		// This lookup has to come before SetScnene, which uses analytics.
		analytics = GameObject.Find("GAv4").GetComponent<GoogleAnalyticsV4>();
		data = Resources.Load<EventData> ("Xml/Data/EventData");
		// If the event table does not load, scene setup is skipped and the random timer is never
		// armed, so no events or interrupts run.
		if (null == data) {
			Debug.Log ("データぬる");
			return;
		} else {
			SetScnene ();
		}
		// Arms the random interrupt that Update counts down.
		RandomEvent();
	}
	
	// Update is called once per frame
	void Update ()
	{
		// msg_sec is the countdown for the message shown by DisplayMessage: 100 holds the message
		// indefinitely, a positive value ticks down once per second, 0 runs the end action once,
		// and -1 means idle. For example, msg_sec 3 with timeleft 1 reaches 0 after about three
		// seconds.
		if(msg_sec == 100) {// メッセージキャンセルフラグ
		} else if (0 < msg_sec) {
			// timeleft collects frame time and is reset to 1 rather than carried over, so each
			// decrement of msg_sec waits at least one full second.
			this.timeleft -= Time.deltaTime;
			if (this.timeleft <= 0) {
				this.timeleft = 1;
				msg_sec--;
				Debug.Log("msg_sec " + msg_sec);
			}
		} else if (msg_sec == 0) {
			// Set to -1 before acting so the end action runs only once.
			msg_sec = -1;
			// Text-only events have no steps, so their message is simply hidden; in a step event
			// the message was a step, and the event advances to the next one.
			if (event_key.StartsWith ("TEXT_")) {
				Message.SetActive (false);
			} else {
				SetEventNo();	
				Debug.Log("SetEventNo1 ");
			}
		}

		if( 0 < this.event_sec ) {
			this.event_sec -= Time.deltaTime;
			if( this.event_sec <= 0) {
				// Setting -1 stops the countdown for good. If the chosen handler declines because
				// input is locked, the interrupt is dropped rather than retried.
				this.event_sec = -1;
				// In the place keyed "WC" the blindfold interrupt runs; everywhere else the mail
				// interrupt runs.
				if(GameData.GetInstance().GetNowPlaceKey().Equals("WC")) {
					StartBlindfold();
				} else {
					StartCommonEvent();
				}
			}
		}
	}
	
	/// <summary>
	/// On pause, recovery-time calculation stops. On resume it is recalculated and an orb prefab
	/// may spawn, unless one already exists, an ad has just closed, the place is an opening, friend
	/// or ending place, or a UI panel is open.
	/// </summary>
	void OnApplicationPause(bool pauseStatus)
	{
		if (pauseStatus) {
			GameObject.Find("GameData").GetComponent<TimerController>().isCalculate = false;
		} else {
			GameObject.Find("GameData").GetComponent<TimerController>().CalculateRocoveryTime();
			if(null != GameObject.Find("ORB")) {
				return;
			}
			if(GameData.GetInstance().IsAds) {
				// The ad flag is cleared here, so only the first resume after an ad skips the orb.
				GameData.GetInstance().IsAds = false;
				return;
			}
			string nowplace = GameData.GetInstance().GetNowPlaceKey();
			if ( nowplace.Equals("OP") || nowplace.Equals("FRIEND") || nowplace.Equals("ED_BEST") || nowplace.Equals("ED_BAD")) {
				return;
			}
			if( GameObject.Find("Canvas").GetComponent<UIController>().isOpenUI()) {
				return;
			}
			// The integer overload of Range excludes its upper bound, so this yields 0 to 10:
			// values 0 to 4 (5 of 11) give the red orb and 5 to 10 give the white one.
			int random = UnityEngine.Random.Range(0, 11);
			
			if ( random < 5) {
				GameObject prefabOrb = (GameObject)Instantiate(Resources.Load<GameObject>("Prefab/ORB_RED"),
				                                          Vector3.zero, Quaternion.identity);
				// The name "ORB" is what the check on resume looks for, which keeps a second orb
				// from spawning.
				prefabOrb.name = "ORB";
			} else {
				GameObject prefabOrb = (GameObject)Instantiate(Resources.Load<GameObject>("Prefab/ORB_WHITE"),
				                                               Vector3.zero, Quaternion.identity);
				prefabOrb.name = "ORB";
			}
		}
	}
	
	/// <summary>
	/// Sets the scnene.
	/// </summary>
	private void SetScnene ()
	{
		// Every scene except the mortuary door scene gets the tap object.
		if(!GameData.GetInstance().SceneString.Equals("SCENE_MORTUARY_DOOR")) {
			GameObject prefabTapObject = (GameObject)Instantiate (Resources.Load<GameObject> ("Prefab/TAP_OBJECT"),
		                                        Vector3.zero, Quaternion.identity);
		}
		if( !GameData.GetInstance().GetEventFlg("FLG_STAFF_ROOM_MAP")) {
			GameObject.Find("Canvas").GetComponent<UIController>().UndisplayMapButton();
		}
		// All lookups below index this by the current SceneString, so a scene without a row throws
		// KeyNotFoundException.
		Dictionary <string, SceneData.Param> scene_dic = GameData.GetInstance().GetSceneDic();
		// A camera_fov of 0 marks a flat scene, and any other value a 360-degree view; the same
		// test chooses the back-button behaviour later on.
		if(scene_dic[GameData.GetInstance().SceneString].camera_fov == 0) {
			GameData.GetInstance().CanTouchFlg = false;
		} else {
			Debug.Log("**** 3D *****");
			GameData.GetInstance().CanTouchFlg = true;
		}
		GameObject.Find("Canvas").GetComponent<UIController>().SetUserItemIcon();

		// Both input flags are locked here whichever branch ran above; they are released only in
		// the else branch below, for ordinary places.
		GameData.GetInstance().CanTouchFlg = false;
		GameData.GetInstance().CanPushUIFlg = false;
		string nowplace = GameData.GetInstance().GetNowPlaceKey();

		// Opening, friend and ending places hide the canvas UI and keep input locked; other places
		// log the screen, show the header and the room name, and unlock input.
		if ( nowplace.Equals("OP") || nowplace.Equals("FRIEND") || nowplace.Equals("ED_BEST") || nowplace.Equals("ED_BAD")) {
			GameObject.Find("Canvas").GetComponent<UIController>().NotActive();
		} else {
			analytics.LogScreen(new AppViewHitBuilder().SetScreenName(nowplace));
			GameObject.Find("Canvas").GetComponent<UIController>().DisplayHeader();
			GameObject prefabName = (GameObject)Instantiate (Resources.Load<GameObject> ("Prefab/RoomName"),
			                              Vector3.zero, Quaternion.identity);
			// worldPositionStays false keeps the prefab's own UI layout, and putting it first
			// among its siblings draws it behind the canvas's other children.
			prefabName.transform.SetParent (GameObject.Find("Canvas").transform, false);
			prefabName.transform.SetAsFirstSibling();
			prefabName.GetComponentInChildren<Text>().text = scene_dic[GameData.GetInstance().SceneString].room_name;
			GameData.GetInstance().CanTouchFlg = true;
			GameData.GetInstance().CanPushUIFlg = true;
		}
		// WC and StaffRoom scenes, except the staff room door scene, get a flash light parented
		// under FullImage, so it is part of what EndEvent can broadcast to.
		if( GameData.GetInstance().GetNowPlaceKey().Equals("WC") || GameData.GetInstance().GetNowPlaceKey().Equals("StaffRoom")) {
			if(!GameData.GetInstance().SceneString.Equals("SCENE_STAFF_ROOM_DOOR")) {
				GameObject prefabFlash = (GameObject)Instantiate (Resources.Load<GameObject> ("Prefab/FLASH_LIGHT"),
			                                          Vector3.zero, Quaternion.identity);
				prefabFlash.name = "FLASH_LIGHT";
				prefabFlash.transform.SetParent (FullImage.transform, false);
			}
		}	
		// A scene with a BGM name plays it at the row's volume; otherwise environmental sound is
		// stopped and reset so no sound carries over from the previous scene.
		if(string.Empty != scene_dic[GameData.GetInstance().SceneString].bgm_name) {
			SoundController.GetInstance().PlayEnvironmentalBGM(scene_dic[GameData.GetInstance().SceneString].bgm_name, scene_dic[GameData.GetInstance().SceneString].bgm_vol);
		} else {
			SoundController.GetInstance().StopEnvironmentalBGM();
			SoundController.GetInstance().ResetEnvironmentalBGM();
		}

		// A scene may run its own event on entry. SetEvent has to come before StartEvent, because
		// StartEvent reads the key and the rows that SetEvent stores.
		if (null != scene_dic[GameData.GetInstance().SceneString].event_key
		    && string.Empty != scene_dic[GameData.GetInstance().SceneString].event_key) {
			Debug.Log("シーンイベント:" + scene_dic[GameData.GetInstance().SceneString].event_key);
			SetEvent (scene_dic[GameData.GetInstance().SceneString].event_key);
			StartEvent ();
		}

		// In the Lobby, until the staff room key flag is set, the first tutorial appears one
		// second after setup.
		if(GameData.GetInstance().GetNowPlaceKey().Equals("Lobby")
		   && !GameData.GetInstance().GetEventFlg("FLG_GET_STAFFROOM_KEY")) {
			UniRx.Observable.Timer(System.TimeSpan.FromSeconds(1)).Subscribe(_ => {
				DisplayTutorila1();
			});
		}


	}

	private void DisplayTutorila1() {
		// The tutorial is placed under the canvas with its layout kept.
		GameObject prefabName = (GameObject)Instantiate (Resources.Load<GameObject> ("Prefab/Common/Tutrial1"),
		                                                 Vector3.zero, Quaternion.identity);
		prefabName.transform.SetParent (GameObject.Find("Canvas").transform, false);
	}
	
	/// <summary>
	/// イベント起動準備システム.
	/// </summary>
	/// <param name='key'>
	/// Key.
	/// </param>
	public void SetEvent (string key, bool touch = false)
	{
		// Stored first because StartEvent, DisplayMessage and Update all branch on this key.
		event_key = key;
		// TEXT_ keys are one-shot messages: the text comes from GameData, and the display option
		// comes from the first table row with the same key.
		if (key.StartsWith ("TEXT_")) {
			string mes = GameData.GetInstance().GetTextEventContext(key);
			if(mes != string.Empty) {
				DisplayMessage(mes, data.list.Find(p => p.event_key.Equals(key)).other);
			} else {
				Debug.LogError("あれーテキストキーないよー:" + key);
			}

			// Text events leave the step rows and the step counter alone, so a step event that is
			// already loaded is not disturbed.
			return;
		}
		// Unless the caller passes touch as true, touch input stays locked until a step such as
		// EndEvent releases it.
		if( !touch ) {
			GameData.GetInstance().CanTouchFlg = false;
		}
		// Stops any running message countdown and hides leftovers, so a timer from the previous
		// event cannot advance this one.
		msg_sec = -1;
		Message.SetActive (false);
		FullImageBackBtn.SetActive(false);
		// Steps are counted from 1. Rows are collected by exact key match and stored by their
		// number; when two rows share a number, the first is kept and the clash is logged.
		event_dic.Clear ();
		event_context_no = 1;
		foreach (EventData.Param param in data.list) {
			if (param.event_key.Equals (key)) {
				if (!event_dic.ContainsKey (param.no)) {
					event_dic.Add (key: param.no, value: param);
				} else {
					Debug.LogError("イベントのキー重なってるっぽい:" + key + ":" + param.no);
				}
			}
		}
	}

	public void DisplayBackBtn() {
		FullImageBackBtn.SetActive(true);
	}
	

	
	/// <summary>
	/// イベント起動開始(1回目以降用.
	/// </summary>
	public void StartEvent ()
	{

		// 源球取得
		if (string.Empty == event_key) {
			// An empty key means no event is running, because EndEvent clears it, so stray calls
			// after an event ends do nothing.
			return;
		}

		// MAGATAMA_ keys are not step-based. They add one magatama and, when a full image is
		// showing outside the Lobby, bring back its back button.
		if (event_key.StartsWith ("MAGATAMA_")) {
			GetMagatama();
			if (FullImage.transform.FindChild ("Image").GetComponent<Image>().isActiveAndEnabled &&  !GameData.GetInstance().GetNowPlaceKey().Equals("Lobby")) {
				FullImageBackBtn.SetActive(true);
			}
			return;
		}
		// テキストイベント
		if (event_key.StartsWith ("TEXT_")) {
			// A text event was already shown completely by SetEvent.
			return;
		}
		// A missing step ends the chain with only a log; the key and the input flags stay as the
		// earlier steps left them.
		if(!event_dic.ContainsKey(event_context_no)) {
			Debug.LogError("あれーイベントキーないよー:" + event_context_no + " event_key:" + event_key);
			return;
		}
		// Each content type calls one handler with the row's content and other fields. Most
		// handlers call SetEventNo immediately, so consecutive steps run inside one call stack;
		// messages, delays, black-in, prefab creation, ending and scene loading instead continue
		// later or not at all, and an unknown type stops the chain.
		string event_content = event_dic [event_context_no].event_content;
		// A message step does not advance here; Update advances it after the countdown, unless the
		// option is "not".
		if (define.EVE_CONTENT_MESSAGE.Equals (event_content)) {
			DisplayMessage (event_dic [event_context_no].content, event_dic [event_context_no].other);
		} else if (define.EVE_CONTENT_FULL_IMAGE.Equals (event_content)) {
			DisplayFullImage (event_dic [event_context_no].content, event_dic [event_context_no].other);
		} else if (define.EVE_GET_ITEM.Equals (event_content)) {
			GetItem (event_dic [event_context_no].content);
		} else if (define.EVE_GET_ARCHIVE.Equals (event_content)) {
			GetArchieve (event_dic [event_context_no].content);
		} else if (define.EVE_DISPLAY_ITEM.Equals (event_content)) {
			DisplayItem (event_dic [event_context_no].content, event_dic [event_context_no].other);
		} else if (define.EVE_DELAY.Equals (event_content)) {
			SetDelay (event_dic [event_context_no].content);
		} else if (define.EVE_CREATE_PREFAB.Equals (event_content)) {
			CreatePrefab (event_dic [event_context_no].content, event_dic [event_context_no].other);
		} else if (define.EVE_END_EVENT.Equals (event_content)) {
			EndEvent (event_dic [event_context_no].content);
		} else if (define.EVE_VIEW_CHANGE.Equals (event_content)) {
			Chenge360View (event_dic [event_context_no].content);
		} else if (define.EVE_SET_FLG.Equals (event_content)) {
			SetEventFlg (event_dic [event_context_no].content);
		} else if (define.EVE_CAMERA_ROTATE_Y.Equals (event_content)) {
			SetCameraRotateY (event_dic [event_context_no].content);
		} else if (define.EVE_BLACK_OUT.Equals (event_content)) {
			SetBlackOut ();
		} else if (define.EVE_BLACK_IN.Equals (event_content)) {
			SetBlackIn ();
		} else if (define.EVE_CAMERA_ZOOM.Equals (event_content)) {
			SetCameraZoom (event_dic [event_context_no].content);
		} else if (define.EVE_CAMERA_ROTATE_ANIM_X.Equals (event_content)) {
			SetCameraRotateAnimX (event_dic [event_context_no].content);
		} else if (define.EVE_CAMERA_ROTATE_ANIM_Y.Equals (event_content)) {
			SetCameraRotateAnimY (event_dic [event_context_no].content);
		} else if (define.EVE_CHANGE_SCENE.Equals (event_content)) {
			ChangeSceneOnly (event_dic [event_context_no].content);
		} else if (define.EVE_VIBRATE.Equals (event_content)) {
			StartVibrate (event_dic [event_context_no].content);
		} else if (define.EVE_JUMP_EVENT.Equals (event_content)) {
			JumpEvent (event_dic [event_context_no].content, event_dic [event_context_no].other);
		} else if (define.EVE_CHECK_NOT_FLG.Equals (event_content)) {
			CheckNotFlg (event_dic [event_context_no].content, event_dic [event_context_no].other);
		}  else if (define.EVE_CHECK_FLG.Equals (event_content)) {
			CheckFlg (event_dic [event_context_no].content, event_dic [event_context_no].other);
		} else if (define.EVE_EVENT_END_AND_BACKBTN.Equals (event_content)) {
			EndEventAndBackBtn (event_dic [event_context_no].content, event_dic [event_context_no].other);
		} else if (define.EVE_CHECK_USE_ITEM.Equals (event_content)) {
			CheckUseItem (event_dic [event_context_no].content, event_dic [event_context_no].other);
		} else if (define.EVE_CHECK_FULL_IMAGE.Equals (event_content)) {
			CheckFullImage (event_dic [event_context_no].content, event_dic [event_context_no].other);
		} else if (define.EVE_DELETE_PREFAB.Equals (event_content)) {
			DeletePrefab (event_dic [event_context_no].content);
		} else if (define.EVE_UI_BUTTON_FALSE.Equals (event_content)) {
			// With no option in content, the open popup is closed.
			SetPushingUiButton (false, event_dic [event_context_no].content);
		} else if (define.EVE_UI_BUTTON_TRUE.Equals (event_content)) {
			// Enabling UI buttons ignores the row's content.
			SetPushingUiButton (true, string.Empty);
		} else if (define.EVE_LOAD_SCENE.Equals (event_content)) {
			LoadScene (event_dic [event_context_no].content);
		} else if (define.EVE_NOT_FULL_IMAGE.Equals (event_content)) {
			NotFullImage();
		} else if (define.EVE_DELETE_ITEM.Equals (event_content)) {
			DeleteItem (event_dic [event_context_no].content);
		} else if (define.EVE_SET_SPRITE.Equals (event_content)) {
			SetSprite (event_dic [event_context_no].content, event_dic [event_context_no].other);
		} else if (define.EVE_RANDUM_EVENT.Equals (event_content)) {
			RandumEvent (event_dic [event_context_no].content, event_dic [event_context_no].other);
		} else if (define.EVE_CAMERA_SHAKE.Equals (event_content)) {
			ShakeCamera (event_dic [event_context_no].content);
		} else if (define.EVE_UPDATE_UI.Equals (event_content)) {
			UpdateUI (event_dic [event_context_no].content);
		} else if (define.EVE_IMPOSSIBLE_MAP.Equals (event_content)) {
			ImpossibleMap ();
		} else if (define.EVE_PLAY_SE.Equals (event_content)) {
			PlaySE (event_dic [event_context_no].content, event_dic [event_context_no].other);
		} else if (define.EVE_PLAY_SE_REPEAT.Equals (event_content)) {
			PlaySERepeat (event_dic [event_context_no].content, event_dic [event_context_no].other);
		} else if (define.EVE_STOP_SE.Equals (event_content)) {
			StopSE ();
		} else if (define.EVE_PLAY_SE_ENVIROMENT.Equals (event_content)) {
			PlaySEEnviroment (event_dic [event_context_no].content, event_dic [event_context_no].other);
		} else if (define.EVE_STOP_SE_ENVIROMENT.Equals (event_content)) {
			StopEnviromentSE ();
		} else if (define.EVE_GET_ACHIEVEMENT.Equals (event_content)) {
			SetAchievement (event_dic [event_context_no].content);
		} else if (define.EVE_REDUCE_MAGATAMA.Equals (event_content)) {
			ReduceMagatama(event_dic [event_context_no].content);
		} else if(define.EVE_SUBMIT_ACHIEVEMENT.Equals(event_content)) {
			SubmitAchievement(event_dic [event_context_no].content);
		} else if(define.EVE_SPECIAL_EVENT.Equals(event_content)) {
			SpecialEvent();
		}
	}

	public void SetEventNo() {

		// Branching steps set event_context_no to their target minus one before calling this, so
		// the increment lands on the target.
		event_context_no++;
		StartEvent ();

	}
	

	/// <summary>
	/// シーンの変更.
	/// </summary>
	/// <param name="context">Context.</param>
	private void ChangeSceneOnly(string context) {
		// Changes the scene key without loading a level. Objects under View get SetTouchInScene,
		// and DontRequireReceiver lets objects without that method ignore it.
		GameData.GetInstance().SceneString = context;
		if (null != GameObject.Find ("View")) {
			GameObject.Find ("View").BroadcastMessage ("SetTouchInScene", SendMessageOptions.DontRequireReceiver);	
		}
		SetEventNo ();
	}

	/// <summary>
	/// メッセージを表示.
	/// </summary>
	/// <param name="context">Context.</param>
	private void DisplayMessage (string context, string other)
	{
		// For text events, "not" holds the message (100) and anything else hides it after about
		// three seconds. For step events, "not" leaves msg_sec at the -1 set by SetEvent, so
		// Update never advances and the event has to be continued by other means.
		if (event_key.StartsWith ("TEXT_")) {
			if(other.Equals("not")) {
				msg_sec = 100;
			} else {
				msg_sec = 3;
			}
		} else {
			if(other.Equals("not")) {
				
			} else {
				// Resetting timeleft makes the first of the three ticks a full second.
				timeleft = 1;
				msg_sec = 3;
			}
		}

		Message.SetActive (true);
		Message.transform.FindChild ("Text").GetComponent<Text> ().text = context;
	}
	
	/// <summary>
	/// Displaies the fullimage.
	/// </summary>
	/// <param name="content">Content.</param>
	private void DisplayFullImage (string content, string sprite_name)
	{
		Debug.Log ("context:" + content);
		FullImage.transform.FindChild ("Image").GetComponent<Image>().enabled = true;
		// other names a sprite sheet under Event/, and content picks the sprite in it by exact
		// name; if no name matches, the image gets a null sprite.
		Sprite[] sprites = Resources.LoadAll<Sprite> ("Event/" + sprite_name);
		FullImage.transform.FindChild ("Image").GetComponent<Image>().sprite = System.Array.Find<Sprite> (sprites, sprite => sprite.name.Equals (content));
		// The image stays on screen while the event moves on.
		SetEventNo ();
	}
	
	/// <summary>
	/// Displaies the item.
	/// </summary>
	/// <param name="content">Content.</param>
	private void DisplayItem (string content, string other)
	{
		Item.SetActive (true);
		Sprite[] sprites = new Sprite[0];
		// Item and archive sprites are split across two sheets each, and the second sheet is
		// loaded only when the name is missing from the first; any other prefix searches only the
		// item sheet.
		if (content.StartsWith ("item")) {
			sprites = Resources.LoadAll<Sprite> ("img/item/item");
			if(null == System.Array.Find<Sprite> (sprites, sprite => sprite.name.Equals (content))) {
				sprites = Resources.LoadAll<Sprite> ("img/item/item2");
			}
		} else if (content.StartsWith ("archive")) {
			sprites = Resources.LoadAll<Sprite> ("img/item/Archive");
			if(null == System.Array.Find<Sprite> (sprites, sprite => sprite.name.Equals (content))) {
				sprites = Resources.LoadAll<Sprite> ("img/item/Archive2");
			}
		} else {
			sprites = Resources.LoadAll<Sprite> ("img/item/item");
		}
		Item.transform.FindChild ("Image").GetComponent<Image>().sprite = System.Array.Find<Sprite> (sprites, sprite => sprite.name.Equals (content));
		// Unless other is "not", the item and the message are hidden three seconds later, while
		// the following steps keep running in the meantime.
		if(!other.Equals("not")) {
			UniRx.Observable.Timer(System.TimeSpan.FromSeconds(3)).Subscribe(_ => {
				Item.SetActive(false);
			});
			UniRx.Observable.Timer(System.TimeSpan.FromSeconds(3)).Subscribe(_ => {
				Message.SetActive(false);
			});
		}

		SetEventNo ();
	}
	
	/// <summary>
	/// Gets the item.
	/// </summary>
	/// <param name="context">Context.</param>
	private void GetItem (string context) 
	{
		GameData.GetInstance().SetItemGet(context);
		// A fixed sound is played at full volume.
		SoundController.GetInstance().PlaySEWithVolume("113", 1f);
		SetEventNo ();
	}
	
	/// <summary>
	/// Gets the archieve.
	/// </summary>
	/// <param name="context">Context.</param>
	private void GetArchieve (string context)
	{
		GameData.GetInstance().SetArchiveGet (context);
		SoundController.GetInstance ().PlaySEWithVolume ("25", 1f);
		// Collecting all six diary archives submits achievement "12" outside the step chain.
		if(context.StartsWith("archive_diary")) {
			if(GameData.GetInstance().GetArchive("archive_diary_1") &&
			   GameData.GetInstance().GetArchive("archive_diary_2") &&
			   GameData.GetInstance().GetArchive("archive_diary_3") &&
			   GameData.GetInstance().GetArchive("archive_diary_4") &&
			   GameData.GetInstance().GetArchive("archive_diary_5") &&
			   GameData.GetInstance().GetArchive("archive_diary_6")) {
				GameObject.Find("Manager").GetComponent<EventController>().SubmitAchievementInNotEvent("12");
			}
		}

		// アーカイブコンプリートなら実績ゲット
		bool getFlg = true;
		Dictionary<string, bool> getArchiveDic = GameData.GetInstance().GetHasArchiveDic();

		// The archive-complete check needs every owned-archive value to be true, and an empty
		// dictionary also passes.
		foreach (bool flg in getArchiveDic.Values) {
			if(!flg) {
				getFlg = false;
				break;
			}
		}
		if(getFlg) {
			GameObject.Find("Manager").GetComponent<EventController>().SubmitAchievementInNotEvent("14");
		}

		SetEventNo ();
	}
	
	/// <summary>
	/// Sets the delay.
	/// </summary>
	/// <param name="context">Context.</param>
	private void SetDelay (string context)
	{
		// The delay is parsed with the invariant culture, so "1.5" means one and a half seconds in
		// any locale. Text that cannot be parsed throws before any timer is set, and the chain
		// stops; otherwise the next step runs from the timer callback.
		UniRx.Observable.Timer(System.TimeSpan.FromSeconds( float.Parse(context, CultureInfo.InvariantCulture) )).Subscribe(_ => {
			SetEventNo();

		});

		// This second timer only writes a log line when the delay ends.
		UniRx.Observable.Timer(System.TimeSpan.FromSeconds( float.Parse(context, CultureInfo.InvariantCulture) )).Subscribe(_ => {
			Debug.Log("SetEventNo2");

		});
		
	}
	
	/// <summary>
	/// Creates the prefab.
	/// </summary>
	/// <param name="context">Context.</param>
	private void CreatePrefab (string context, string parent)
	{
		string nowplace = GameData.GetInstance().GetNowPlaceKey();
		Debug.Log ("crete:Prefab/" + nowplace + "/" + context);
		GameObject prefabName = null;
		// A prefab under the current place's folder is preferred, and the shared Prefab folder is
		// the fallback.
		if (null != Resources.Load<GameObject> ("Prefab/" + nowplace + "/" + context)) {
			prefabName = (GameObject)Instantiate (Resources.Load<GameObject> ("Prefab/" + nowplace + "/" + context),
			                                          Vector3.zero, Quaternion.identity);
		} else {
			prefabName = (GameObject)Instantiate (Resources.Load<GameObject> ("Prefab/" + context),
			                                          Vector3.zero, Quaternion.identity);
		}
		// The content becomes the object name, which is how DeletePrefab and SetSprite find it
		// later.
		prefabName.name = context;
		// The parent text decides placement: empty puts it under FullImage, an integer puts it
		// under FullImage at that sibling index (for example, "2" makes it the third child), a
		// name without "first" parents it to the object of that name, and text containing "first"
		// leaves it at the root. Empty text also reaches the catch, which does nothing for it.
		// This step does not advance the event.
		if(parent == string.Empty) {
			prefabName.transform.SetParent (FullImage.transform, false);
		}
		try {
			int siblingIndex = int.Parse(parent); 
			prefabName.transform.SetParent (FullImage.transform, false);
			prefabName.transform.SetSiblingIndex(siblingIndex);
		}catch{
			if(parent != string.Empty && !parent.Contains("first")) {
				prefabName.transform.SetParent (GameObject.Find (parent).transform, false);
			} 
		}
	}
	
	/// <summary>
	/// Ends the event.
	/// </summary>
	/// <param name="not_delete">Not_delete.</param>
	private void EndEvent (string not_delete)
	{
		// Content is a comma-separated list of things to keep. Tokens are matched whole, so
		// "touch" does not match "uitouch", and a space after a comma stops a token from matching.
		string[] strings = not_delete.ToString().Split(',');
		List <string> not_delete_list = new List<string>();
		not_delete_list.AddRange(strings);

		if(not_delete_list.Contains("prefab")) {

		} else {
			// Unless "prefab" is listed, every object under FullImage gets
			// EndEventInDestoryPrefabOnly.
			FullImage.gameObject.BroadcastMessage("EndEventInDestoryPrefabOnly", SendMessageOptions.DontRequireReceiver);
		}
		// "image" keeps both the image and its back button, "image_not_back" keeps the image but
		// hides the button, and otherwise both are hidden.
		if (not_delete_list.Contains("image")) {
			
		} else if(not_delete_list.Contains("image_not_back")) {
			FullImageBackBtn.SetActive(false);
		} else {
			FullImage.transform.FindChild ("Image").GetComponent<Image>().enabled = false;
			FullImageBackBtn.SetActive(false);
		}
		Message.SetActive (false);
		Item.SetActive (false);
		// Touch and UI input are unlocked unless "touch" or "uitouch" is listed, in which case
		// they are locked.
		if (not_delete_list.Contains("touch")) {
			GameData.GetInstance().CanTouchFlg = false;	
		} else {
			Debug.Log("touch true");
			GameData.GetInstance().CanTouchFlg = true;
		}
		if(not_delete_list.Contains("uitouch")) {
			Debug.Log("** uitouch **");
			GameData.GetInstance().CanPushUIFlg = false;
		} else {
			GameData.GetInstance().CanPushUIFlg = true;
		}
		
		// The map button is enabled unless "map" is listed, which also undoes ImpossibleMap.
		if(not_delete_list.Contains("map")) {
			GameObject.Find("Canvas").GetComponent<UIController>().ChangeMapBtn(false);
		} else {
			GameObject.Find("Canvas").GetComponent<UIController>().ChangeMapBtn(true);
		}
		
		msg_sec = -1;
		// Unless "camera" is listed, the shared flag is cleared to stop the rotation loops, the
		// field of view goes back to the scene's value, and pitch returns to 0 while yaw and roll
		// are kept.
		if (!not_delete_list.Contains ("camera")) {
			isRotateCamera = false;
			Dictionary <string, SceneData.Param> scene_dic = GameData.GetInstance().GetSceneDic();
			if(null != GameObject.Find("CameraObject/Main Camera")) {
				GameObject.Find("CameraObject/Main Camera").GetComponent<Camera>().fieldOfView = scene_dic[GameData.GetInstance().SceneString].camera_fov;
				GameObject camera = GameObject.Find("CameraObject");
				camera.transform.eulerAngles = new Vector3(0,camera.transform.eulerAngles.y,camera.transform.eulerAngles.z);
			}

		}
		// "next" continues with the following step; otherwise the key is cleared, which ends the
		// event for StartEvent.
		if (not_delete_list.Contains ("next")) {
			SetEventNo ();
		} else {
			event_key = string.Empty;
		}
	}
	
	/// <summary>
	/// Ends the event.
	/// </summary>
	/// <param name="not_delete">Not_delete.</param>
	private void EndEventAndBackBtn (string not_delete, string event_name)
	{
		// Same keep-list format as EndEvent, but this variant does not touch the image and can
		// chain straight into another event.
		string[] strings = not_delete.ToString().Split(',');
		List <string> not_delete_list = new List<string>();
		not_delete_list.AddRange(strings);
		
		if (null != not_delete && not_delete_list.Contains ("prefab")) {
			
		} else {
			FullImage.gameObject.BroadcastMessage("EndEventInDestoryPrefabOnly", SendMessageOptions.DontRequireReceiver);
		}

		Message.SetActive (false);
		Item.SetActive (false);
		// Here "touch" keeps the UI flag as it was rather than locking it, and "nottouch" is what
		// locks touch input.
		if (!not_delete_list.Contains ("touch")) {
			GameData.GetInstance().CanPushUIFlg = true;
		}
		if (not_delete_list.Contains ("nottouch")) {
			Debug.Log("nottouch");
			GameData.GetInstance().CanTouchFlg = false;
		}

		if (not_delete_list.Contains ("map")) {
			GameObject.Find("Canvas").GetComponent<UIController>().ChangeMapBtn(false);
		} else {
			GameObject.Find("Canvas").GetComponent<UIController>().ChangeMapBtn(true);
		}
		msg_sec = -1;

		Dictionary <string, SceneData.Param> scene_dic = GameData.GetInstance().GetSceneDic();

		// A full image showing in a 360 scene gets its back button, and touch is not changed; in
		// every other case touch is unlocked.
		if (FullImage.transform.FindChild ("Image").GetComponent<Image>().isActiveAndEnabled && scene_dic[GameData.GetInstance().SceneString].camera_fov != 0) {
			FullImageBackBtn.SetActive(true);
		} else {
			GameData.GetInstance().CanTouchFlg = true;
		}
		
		// A named event takes priority: it is loaded and started from step 1 on the Manager
		// object's controller, and "next" is only checked when no name is given.
		if (null != event_name && string.Empty != event_name) {
			GameObject.Find("Manager").GetComponent<EventController>().SetEvent(event_name);
			GameObject.Find("Manager").GetComponent<EventController>().StartEvent();
		} else if (not_delete_list.Contains ("next")) {
			SetEventNo ();
		} else {
			event_key = string.Empty;
		}
	}

	public void PushFullImageBackBtn() {
		Dictionary <string, SceneData.Param> scene_dic = GameData.GetInstance().GetSceneDic();

		// Flat scenes keep the camera and the image but hide the back button, while 360 scenes run
		// a full cleanup; both unlock input and destroy the prefabs under FullImage.
		if(scene_dic[GameData.GetInstance().SceneString].camera_fov == 0) { // 180
			EndEvent("camera,image_not_back");
		} else { // 360
			EndEvent(string.Empty);
		}
	}
	
	/// <summary>
	/// Chenges the view.
	/// </summary>
	/// <param name="context">Context.</param>
	private void Chenge360View(string context)
	{
		// The 360 view's sphere texture is swapped for Background/ plus the content; a missing
		// texture comes back null.
		Texture2D tex = Resources.Load<Texture2D>("Background/" + context);
		GameObject.Find("View/Sphere").GetComponent<MeshRenderer>().material.mainTexture = tex;
		SetEventNo ();
		
	}

	/// <summary>
	/// イベントフラッグのセット.
	/// </summary>
	/// <param name="context">Context.</param>
	private void SetEventFlg(string context) {
		// After the flag is set, objects under View and FullImgCanvas get SetTouchInFlg, and
		// either root may be absent.
		GameData.GetInstance().SetEventFlg(context);
		if (null != GameObject.Find ("View")) {
			GameObject.Find ("View").BroadcastMessage ("SetTouchInFlg", SendMessageOptions.DontRequireReceiver);	
		}
		if(null != GameObject.Find("FullImgCanvas")) {
			GameObject.Find("FullImgCanvas").BroadcastMessage("SetTouchInFlg", SendMessageOptions.DontRequireReceiver);
		}
		SetEventNo ();
	}

	private void SetCameraRotateY(string context) {
		float rotate = 0;
		// TryParse uses the current culture, unlike SetDelay. When parsing fails, the camera is
		// left alone but the event still advances.
		if (float.TryParse(context, out rotate)) {
			GameObject.Find("CameraObject").transform.eulerAngles= new Vector3(0, rotate, 0);
		}
		SetEventNo ();
		
	}

	private void SetCameraRotateAnimX(string context) {
		float rotate = 0;
		if (float.TryParse(context, out rotate)) {
			// starTime is captured so the animation loop can base its progress on elapsed time.
			// The step advances at once, so the rotation runs alongside the following steps.
			float starTime = Time.time;
			isRotateCamera = true;
			UniRx.Observable.Timer(System.TimeSpan.FromSeconds(0.01f)).Subscribe(_ => {
				RepeatCameraRotateAnimX(rotate, starTime);
			});
		}
		SetEventNo ();
	}
	
	private void SetCameraRotateAnimY(string context) {
		float rotate = 0;
		if (float.TryParse(context, out rotate)) {
			float starTime = Time.time;
			isRotateCamera = true;
			UniRx.Observable.Timer(System.TimeSpan.FromSeconds(0.01f)).Subscribe(_ => {
				RepeatCameraRotateAnimY(rotate, starTime);
			});
		}
		SetEventNo ();
	}

	private void RepeatCameraRotateAnimX(float rotate, float starTime) {
		GameObject camera = GameObject.Find("CameraObject");
		// eulerAngles.x reads back between 0 and 360, so the loop ends once pitch reaches the
		// target, and a target of 0 or below ends it on the first tick. Either way the pitch snaps
		// to the exact target.
		if(rotate <= camera.transform.eulerAngles.x) {
			Debug.Log("*** END ***");
			isRotateCamera = false;
			
			camera.transform.eulerAngles = new Vector3(rotate, 
			                                         camera.transform.eulerAngles.y, 
			                                         camera.transform.eulerAngles.z);
			return;
		}
		Quaternion targetRotation = Quaternion.Euler( rotate, camera.transform.eulerAngles.y, camera.transform.eulerAngles.z );
		// Elapsed seconds are used as the Slerp factor, which Slerp clamps to 1. At 0.25 s each
		// tick covers a quarter of the remaining angle, and from one second on it lands on the
		// target.
		float speed = Time.time - starTime;
		camera.transform.rotation = Quaternion.Slerp( camera.transform.rotation, targetRotation, speed);
		// The loop reschedules every 0.01 s while the shared flag is set; EndEvent or the end of
		// the X animation clears it.
		if(isRotateCamera) {
			UniRx.Observable.Timer(System.TimeSpan.FromSeconds(0.01f)).Subscribe(_ => {
				RepeatCameraRotateAnimX(rotate, starTime);
			});
		}
	}
	
	private void RepeatCameraRotateAnimY(float rotate, float starTime) {
		GameObject camera = GameObject.Find("CameraObject");
		// The yaw loop has no end check of its own, so it runs until the shared flag is cleared,
		// for example by EndEvent without "camera".
		Quaternion targetRotation = Quaternion.Euler( camera.transform.eulerAngles.x, rotate, camera.transform.eulerAngles.z );
		float speed = Time.time - starTime;
		camera.transform.rotation = Quaternion.Slerp( camera.transform.rotation, targetRotation, speed);
		if(isRotateCamera) {
			UniRx.Observable.Timer(System.TimeSpan.FromSeconds(0.01f)).Subscribe(_ => {
				RepeatCameraRotateAnimY(rotate, starTime);
			});
		}
	}
	
	
	/// <summary>
	/// Sets the color of the black.
	/// </summary>
	private void SetBlackOut ()
	{
		// Named "BLACK" so a later DeletePrefab step can remove it; the event moves on at once.
		GameObject prefabName = (GameObject)Instantiate (Resources.Load<GameObject> ("Prefab/BLACK"),
		                                                 Vector3.zero, Quaternion.identity);
		prefabName.name = "BLACK";
		SetEventNo ();
	}

	private void SetBlackIn() {
		GameObject prefabName = (GameObject)Instantiate (Resources.Load<GameObject> ("Prefab/BLACK_IN"),
		                                                 Vector3.zero, Quaternion.identity);
		prefabName.name = "BLACK_IN";
		// The event waits half a second for the fade before the next step.
		UniRx.Observable.Timer(System.TimeSpan.FromSeconds(0.5f)).Subscribe(_ => {
			SetEventNo();
		});
	}

	private void SetCameraZoom(string context) {
		float fov = 0;
		if (float.TryParse(context, out fov)) {
			// Only zooming in is animated; a target wider than the current field of view is logged
			// and skipped. The step advances at once either way.
			if(GameObject.Find("CameraObject/Main Camera").GetComponent<Camera>().fieldOfView < fov) {
				Debug.Log("ズームじゃない:");
			} else {
				UniRx.Observable.Timer(System.TimeSpan.FromSeconds(0.01f)).Subscribe(_ => {
					RepeatCameraZoom(fov);
				});
			}
		}
		SetEventNo ();
	}
	
	private void RepeatCameraZoom(float fov) {
		// Narrows the view by 1 degree per 0.01 s tick. From 60 to 40 takes 20 ticks, and a target
		// of 40.5 stops at 40, the first value below it.
		if (fov < GameObject.Find("CameraObject/Main Camera").GetComponent<Camera>().fieldOfView) {
			GameObject.Find("CameraObject/Main Camera").GetComponent<Camera>().fieldOfView--;
			UniRx.Observable.Timer(System.TimeSpan.FromSeconds(0.01f)).Subscribe(_ => {
				RepeatCameraZoom(fov);
			});
		} else {
			Debug.Log("**** END ****");
		}
	}

	private void StartVibrate(string context) {
		// With vibration turned off, the step is just passed.
		if(!GameData.GetInstance().IsVIBRATE) {
			SetEventNo ();
			return;
		}
		try {
			// The duration is parsed before anything else. Text that cannot be parsed is only
			// logged and the chain stops; otherwise the event advances before the device vibrates.
			int time = int.Parse(context);
			SetEventNo ();
			Handheld.Vibrate ();
			VibrateScript.vibrate(time);
		} catch {
			Debug.Log ("intにできない");
		}
		
	}

	private void JumpEvent(string event_name, string no) {
		// The named event's rows replace the current ones, and the step counter is set directly,
		// so no minus one is needed. The try also wraps StartEvent, so an exception anywhere in
		// the chain it starts is caught here and logged as a parse failure.
		SetEvent (event_name);
		try {
			event_context_no = int.Parse(no);
			StartEvent ();
		} catch {
			Debug.Log ("intにできない");
		}
		
	}

	private void CheckNotFlg(string flg_name, string hasFlg_no) {
		// The name is treated as an item when it contains "item_" and as a flag when it contains
		// "FLG_". When the player has it, the event jumps to step other; for example "7" sets 6
		// and SetEventNo lands on 7. A null other, or any other name, continues to the next step.
		if (flg_name.Contains("item_")) {
			if (null != hasFlg_no && GameData.GetInstance().GetItem(flg_name)) {
				Debug.Log("次にすすまない");
				event_context_no = int.Parse(hasFlg_no) - 1;
			}
		} else if (flg_name.Contains("FLG_")) {
			if (null != hasFlg_no && GameData.GetInstance().GetEventFlg(flg_name)) {
				event_context_no = int.Parse(hasFlg_no) - 1;
			} 
		}
		SetEventNo();
	}

	private void CheckFlg(string flg_name, string hasFlg_no) {
		// The reverse of CheckNotFlg: the jump happens when the item or flag is missing.
		if (flg_name.Contains("item_")) {
			if (null != hasFlg_no && !GameData.GetInstance().GetItem(flg_name)) {
				Debug.Log("次にすすまない");
				event_context_no = int.Parse(hasFlg_no) - 1;
			}
		} else if (flg_name.Contains("FLG_")) {
			if (null != hasFlg_no && !GameData.GetInstance().GetEventFlg(flg_name)) {
				event_context_no = int.Parse(hasFlg_no) - 1;
			} 
		}	
		SetEventNo();
	}

	private void CheckUseItem(string item_name, string event_name) {
		// Compared against the item the player currently has selected; a match starts the named
		// event from step 1.
		if(GameData.GetInstance().SetItem.Equals (item_name)) {
			JumpEvent (event_name, "1");
		} else {
			SetEventNo();
		}
	}

	private void CheckFullImage(string image_name, string no) {
		// With no name, the check only asks whether the full image is showing. With a name, the
		// shown sprite must match and the image must be active. Failing the check jumps to step
		// no, and a no that cannot be parsed stops the chain.
		if(string.Empty == image_name) {
			if(FullImage.transform.FindChild ("Image").GetComponent<Image>().isActiveAndEnabled) {
				SetEventNo();
			} else {
				try {
					Debug.Log("CheckFullImage jump:" + no);
					event_context_no = int.Parse(no) - 1;
					SetEventNo();
				}catch {
				
				}
			}
		} else if (FullImage.transform.FindChild ("Image").GetComponent<Image>().sprite.name.Equals(image_name)
		           && FullImage.transform.FindChild ("Image").GetComponent<Image>().isActiveAndEnabled) {
			SetEventNo();
		} else {
			try {
				Debug.Log("CheckFullImage jump:" + no);
				event_context_no = int.Parse(no) - 1;
				SetEventNo();
			}catch {
				
			}
		}
	}

	private void DeletePrefab(string prefab_name) {
		// GameObject.Find returns only active objects and only the first match for the name.
		if (null != GameObject.Find (prefab_name)) {
			Destroy (GameObject.Find (prefab_name));
		}
		SetEventNo ();
	}

	private void SetPushingUiButton(bool flg, string option) {
		GameData.GetInstance().CanPushUIFlg = flg;
		// The open popup is closed only when buttons are disabled with an empty option.
		if (!flg && string.Empty == option) {
			GameObject.Find ("Canvas").GetComponent<UIController> ().ClosePopup (false);
		}
		SetEventNo ();
	}

	/// <summary>
	/// シーン変更.
	/// </summary>
	/// <param name="context">Context.</param>
	private void LoadScene (string context)
	{
		// The UniRx dispatcher object is destroyed before the level loads, and SceneString is set
		// first so scene setup after the load reads the new scene. The event does not advance.
		Destroy (GameObject.Find ("MainThreadDispatcher"));
		GameData.GetInstance().SceneString = context;
		GlobalObject.LoadLevelWithString("test","game");
	}

	private void NotFullImage() {
		FullImage.transform.FindChild ("Image").GetComponent<Image>().enabled = false;
		SetEventNo();
	}

	private void DeleteItem(string item_name) {
		// Also clears the selected item and refreshes the item icon, so a removed item cannot stay
		// selected.
		GameData.GetInstance().DeleteItem (item_name);
		GameData.GetInstance().SetItem = string.Empty;
		GameObject.Find ("Canvas").GetComponent<UIController> ().SetUserItemIcon ();
		SetEventNo ();
	}

	private void SetSprite(string object_name, string sprite_name) {
		// other is "sheet,sprite"; for example "door,open" loads Event/door and picks the sprite
		// named open, for the object named by content.
		string[] sprite_info = sprite_name.ToString().Split(',');
		Sprite[] sprites = Resources.LoadAll<Sprite> ("Event/" + sprite_info [0]);
		if (null != GameObject.Find (object_name)) {
			GameObject.Find (object_name).GetComponent<Image> ().sprite = System.Array.Find<Sprite> (sprites, sprite => sprite.name.Equals (sprite_info [1]));;
		}
		SetEventNo ();
	}

	private void RandumEvent(string event_name, string event_no) {
		// There is a 20 percent chance to jump to step event_no of the current event by calling
		// StartEvent directly, for example to step 5. The digit check sends bad text to the next
		// step instead of letting it throw.
		bool flg = UnityEngine.Random.Range (0f, 1f) < 0.2f; // 出現率
		if(flg) {
			foreach(char c in event_no) {
				if(c < '0' || '9' < c){
					Debug.Log("event_no:" + event_no);
					Debug.LogError("intにできない");
					SetEventNo();
					return;
				}
			}
			event_context_no = int.Parse (event_no);
			StartEvent ();
		} else {
			SetEventNo();
		}
	}

	private void ShakeCamera(string context) {
		float f = 0;
		// Content is the shake time in seconds. Objects under FullImage get Shake, and the main
		// camera shakes 0.5 units on x and y.
		if(float.TryParse(context, out f)) {
			FullImage.BroadcastMessage("Shake", SendMessageOptions.DontRequireReceiver);
			iTween.ShakePosition (GameObject.Find ("CameraObject/Main Camera"), iTween.Hash ("x", 0.5f, "y", 0.5f, "time", f));
			// Vibrates for 1 unit alongside the shake; StartVibrate advances the event, once.
			StartVibrate("1");
		} else {
			// A duration that cannot be parsed skips the shake and just advances.
			SetEventNo();
		}

	}

	private void UpdateUI(string key) {
		// The key is passed through unchanged to UIController.
		GameObject.Find ("Canvas").GetComponent<UIController> ().UpdateUI (key);
		SetEventNo ();
	}

	private void ImpossibleMap() {
		// Stays disabled until EndEvent or EndEventAndBackBtn re-enables the map button.
		GameObject.Find("Canvas").GetComponent<UIController>().ChangeMapBtn(false);
		SetEventNo();

	}

	/// <summary>
	/// Plaies the se.
	/// </summary>
	/// <param name="se_name">Se_name.</param>
	private void PlaySE(string se_name, string volume) {
		float sec = 0;
		// other is the volume. A parsed 0 becomes 0.5, text that cannot be parsed (such as empty)
		// plays at 1, and "0.8" plays at 0.8.
		if(float.TryParse(volume, out sec)){
			if(sec == 0) {
				sec = 0.5f;
			}

			SoundController.GetInstance().PlaySEWithVolume(se_name, sec);
		} else {
			SoundController.GetInstance().PlaySEWithVolume(se_name, 1f);
		}
		SetEventNo();
	}

	/// <summary>
	/// Plaies the se repeat.
	/// </summary>
	/// <param name="bgm_name">Bgm_name.</param>
	/// <param name="volume">Volume.</param>
	private void PlaySERepeat(string bgm_name, string volume) {
		float sec = 0;
		// The repeating sound uses the BGM channel, and both 0 and text that cannot be parsed give
		// volume 1.
		if(float.TryParse(volume, out sec)){
			if(sec == 0) {
				sec = 1f;
			}
			SoundController.GetInstance().PlayBGMWithVolume(bgm_name, sec);
		} else {
			SoundController.GetInstance().PlayBGMWithVolume(bgm_name, 1f);
		}

		SetEventNo();
	}

	private void StopSE() {
		// Stops the BGM channel that PlaySERepeat uses.
		SoundController.GetInstance().StopBGM();
		SetEventNo();
	}

	// ランダムイベントスタート
	private void RandomEvent() {
		// The float overload includes both ends, so the interrupt comes between 60 and 150 seconds
		// after Start.
		event_sec = UnityEngine.Random.Range(60f, 150f);
	}

	private void StartCommonEvent() {
		// Runs only when both input flags are unlocked and no UI panel is open, which excludes
		// running events because SetEvent locks touch. It then locks input and shows the mail
		// prefab.
		if(!GameData.GetInstance().CanPushUIFlg) {
			return;
		}
		if(!GameData.GetInstance().CanTouchFlg) {
			return;
		}
		if( GameObject.Find("Canvas").GetComponent<UIController>().isOpenUI()) {
			return;
		}
		GameData.GetInstance().CanTouchFlg = false;
		GameData.GetInstance().CanPushUIFlg = false;
		Message.SetActive(false);
		GameObject mail = (GameObject)Instantiate(Resources.Load<GameObject>("Prefab/MAIL"), Vector3.zero, Quaternion.identity);
		mail.name = "MAIL";
	}

	private void StartBlindfold() {
		// Unlike the mail interrupt, this does not check the touch flag. It also submits
		// achievement "4".
		if(!GameData.GetInstance().CanPushUIFlg) {
			return;
		}
		if( GameObject.Find("Canvas").GetComponent<UIController>().isOpenUI()) {
			return;
		}
		GameData.GetInstance().CanTouchFlg = false;
		GameData.GetInstance().CanPushUIFlg = false;
		Message.SetActive(false);
		GameObject mail = (GameObject)Instantiate(Resources.Load<GameObject>("Prefab/BLINDFOLD"), Vector3.zero, Quaternion.identity);
		mail.name = "BLINDFOLD";
		SubmitAchievementInNotEvent("4");
	}

	private void PlaySEEnviroment(string se_name,  string volume) {
		float sec = 0;
		// Environmental sound defaults to 0.5 both for 0 and for text that cannot be parsed.
		if(float.TryParse(volume, out sec)){
			if(sec == 0) {
				sec = 0.5f;
			}

			SoundController.GetInstance().PlayEnvironmentalBGM(se_name, sec);
		} else {
			SoundController.GetInstance().PlayEnvironmentalBGM(se_name, 0.5f);
		}
		SetEventNo();
	}

	private void StopEnviromentSE() {
		// Stops the environmental channel used by PlaySEEnviroment and scene setup.
		SoundController.GetInstance().StopEnvironmentalBGM();
		SetEventNo();
	}

	private void GetMagatama() {
		// Called by StartEvent for MAGATAMA_ keys, which return without advancing.
		SoundController.GetInstance().PlaySE("150", 0.3f);
		GameData.GetInstance().AddFreeMagatama(1);
	}

	private void SetAchievement(string context) {
		// The step variant advances the event; SetAchievementInNotEvent records the same
		// achievement without advancing.
		GameData.GetInstance().SetAchievement(context);
		SetEventNo();
	}

	public void SetAchievementInNotEvent(string context) {
		GameData.GetInstance().SetAchievement(context);
	}

	private void ReduceMagatama(string context) {
		try {
			// A value that cannot be parsed, or any exception from the reduction, is swallowed,
			// and the chain stops.
			int val = int.Parse(context);
			GameData.GetInstance().ReduceMagatama(val);
			SetEventNo();
		} catch {

		}
	}

	public void SubmitAchievement(string context) {
		// The analytics event is always logged, but the unlock is sent only when
		// GooglePlayConnection reports a connection. The event advances either way.
		analytics.LogEvent(new EventHitBuilder()
		                   .SetEventCategory("GameCenterAchievement")
		                   .SetEventAction("Unlocked")
		                   .SetEventLabel("No:" + context)
		                   .SetEventValue(1));
		if (GooglePlayConnection.CheckState()) {
			SA_Singleton<GooglePlayManager>.Instance.UnlockAchievementById (GameData.GetInstance ().GetAndroidAchievementID (context));
		}
		SetEventNo();
		
	}

	public void SubmitAchievementInNotEvent(string context) {
		// Same as SubmitAchievement but without advancing, for use outside event steps such as the
		// archive and blindfold checks.
		analytics.LogEvent(new EventHitBuilder()
		                   .SetEventCategory("GameCenterAchievement")
		                   .SetEventAction("Unlocked")
		                   .SetEventLabel("No:" + context)
		                   .SetEventValue(1));
		if (!GooglePlayConnection.CheckState()) {
			return;
		}
		SA_Singleton<GooglePlayManager>.Instance.UnlockAchievementById (GameData.GetInstance().GetAndroidAchievementID (context));
		
	}

	private void SpecialEvent() {
		// DateTime.Today has no time part, so only the calendar date is compared. On the set day a
		// popup is added under FullImage, five free magatama are granted, and the event does not
		// advance; on any other day the step is passed.
		System.DateTime todayDateTime = System.DateTime.Today;
		System.DateTime designatedDay = new System.DateTime(2016, 5, 21);
		
		if(designatedDay.CompareTo(todayDateTime) == 0) {// 5/21
			Debug.Log("5/21だよ！！");
			GameObject prefabName = (GameObject)Instantiate (Resources.Load<GameObject> ("Prefab/StaffRoom/PREFAB_SPECIAL_POP"),
			                                          Vector3.zero, Quaternion.identity);
			prefabName.transform.SetParent (FullImage.transform, false);
			GameData.GetInstance().AddFreeMagatama(5);
		} else {
			SetEventNo ();
		}
	}
}
