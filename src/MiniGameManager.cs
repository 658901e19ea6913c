/*
 * Sets up a mini game scene from master data and runs scripted event chains on its event canvas.
 * Start reads the place table and the event table. On a first entry it scatters three key places
 * and up to eight event places into GameData. On every entry it builds the background, touch rule,
 * ambient sound and a local notification. SetEvent gathers the numbered steps of one chain and
 * StartEvent dispatches step eventNo; most handlers call AdvanceEvent for the next number, while
 * delays, prefabs and EndEvent decide when the chain goes on. EndEvent restores canvas, back
 * button, touch and UI, places an untaken key and may start a one-time horror chain, and GetKey
 * counts taken keys and ends the game at three.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Xml;
using System.Xml.Serialization;
using System;
using System.Globalization;
using UniRx;

public class MiniGameManager : MonoBehaviour
{

	/*===================================
        Serialize Field
    ===================================*/

    [SerializeField]
    private GameObject EventCanvas;

    /// <summary>
    /// SetEvent hides it at the start of each chain, and only EndEvent with the isDspBackBtn flag
    /// shows it again, and then only while the canvas Image is showing.
    /// </summary>
    [SerializeField]
    private GameObject EventCanvasBackBtn;  //canvasないのイベントのもどるボタン

    /*===================================
        メンバ変数
    ===================================*/
    private EventData eventData;
    /// <summary>
    /// Key of the chain being run. StartEvent does nothing while it is empty, and SetKeyImg,
    /// SetHorrorEvent and GetKey match places against it.
    /// </summary>
    private string eventKey;
    /// <summary>
    /// Number of the next step to run. Steps must be numbered from 1 without gaps, since StartEvent
    /// stops at the first missing number.
    /// </summary>
    private int eventNo = 1;

    //マスターデータをDictionaryに変換して格納しておく
    private Dictionary<int, MiniGameEventPlaceData.Param> eventPlaceDic = new Dictionary<int, MiniGameEventPlaceData.Param>();
    /// <summary>
    /// Holds only the steps of the current chain, keyed by step number; SetEvent clears and refills
    /// it.
    /// </summary>
    private Dictionary<int, EventData.Param> eventDic = new Dictionary<int, EventData.Param>();

    /// <summary>
    /// OnReturnBtnFromEventCanvas runs it once and clears it.
    /// </summary>
    public string backBtnEvent = string.Empty;   //キャンバス内のもどるボタンのイベント変更が必要な場合用

    // Use this for initialization
    void Start()
    {
        //マスターデータを格納
        
        MiniGameEventPlaceData placeMasterData = Resources.Load("Xml/Data/MiniGameEventPlaceData") as MiniGameEventPlaceData;
        // Only the first row for each eventNo is kept; later rows with the same number are ignored
        // without a message.
        foreach (MiniGameEventPlaceData.Param param in placeMasterData.list)
        {
            if (!eventPlaceDic.ContainsKey(param.eventNo))
            {
                eventPlaceDic.Add(param.eventNo, param);
            }
        }
        eventData = Resources.Load("Xml/Data/MiniGameEventData") as EventData;
		// Without event data Start stops here, so background, touch rule, ambient sound and
		// notification are all skipped.
		if (eventData == null) {
            Debug.Log("イベント詳細データでエラー中");
            return;
        }

        //UI判別で処理を変える
        string StringParam = GlobalObject.getInstance().StringParam;

		// Openクリック時以外は呼ばない処理
        if (StringParam.Equals("start"))
        {
            // On the first entry the key and event places are drawn, and the tutorial stops the
            // timer; later entries keep the places already held in GameData.
            SetGameInfo();
            DisplayHowToUse();
            SoundController.GetInstance().PlayBGMWithVolume("142", 1f);
        }
        else
        {
            // Later entries clear isStop so the play time keeps counting.
            GameObject.Find("Canvas/Base/Text").GetComponent<MiniGameTimerManager>().isStop = false;
        }

        // These run on every entry and all read the scene named by GameData.MGameSceneString.
        SetBackground();
        SetScnene();
        SetPushNotification();
		
	}

    //渡された配列をシャッフルして配列で返す
    public static T[] Shuffle<T>(T[] array)
    {
        // This is a Fisher–Yates shuffle on a copy, so the caller's array is left unchanged. Each
        // pass swaps slot i-1 with a random slot from 0 to i-1. For three items, i=3 picks j in
        // 0..2 and swaps it into slot 2, then i=2 picks j in 0..1 for slot 1. Arrays of length 0
        // or 1 come back as plain copies.
        int length = array.Length;
        // 配列のコピーを作成
        T[] new_array = new T[length];
        Array.Copy(array, new_array, length);

        // 新しい配列をシャッフル
        System.Random r = new System.Random();
        for (int i = length; 1 < i; i--)
        {
            int j = r.Next(i);
            T tmp = new_array[j];
            new_array[j] = new_array[i - 1];
            new_array[i - 1] = tmp;
        }

        return new_array;
    }

	// 任意のリストの要素入手（Random）
	public static T GetRandom<T>(IList<T> self)
	{
		// Random.Range with ints excludes the upper bound, so any index from 0 to Count-1 can come
		// out. The list must not be empty, which SetGameInfo checks before calling.
		return self[UnityEngine.Random.Range(0, self.Count)];
	}

    /// <summary>
    /// On each scene entry, any shown notification with id 1 is cancelled before a new one is
    /// scheduled under the same id 1.
    /// </summary>
    private void SetPushNotification()
    {
        // 既に表示されている通知があったら消す
        SA_Singleton<AndroidNotificationManager>.instance.CancelLocalNotification(1, true);

        //プッシュ通知の制作
        AndroidNotificationBuilder builder = new AndroidNotificationBuilder(1, "無影灯", "ご気分がすぐれない方は是非山下医院まで…", 604800);
        builder.SetIconName("notification_icon_name");
        builder.SetVibration(true);
        SA_Singleton<AndroidNotificationManager>.instance.ScheduleLocalNotification(builder);
    }

    private void SetGameInfo()
    {
        // Each of the first three shuffled place names gets one key, so keys land in three
        // different places. A place with no rows in the master data is skipped, and fewer keys are
        // placed.
        string[] exitArray = { "Lobby", "HospitalRoom", "ExaminationRoom", "WC", "StaffRoom", "Mortuary", "OpeRoom" };
		string[] shuffledArray = Shuffle(exitArray);
        //ランダムで鍵を配置
        for (int i = 0; i < 3; i++)
        {
            List<int> list = new List<int>();
            foreach (int key in eventPlaceDic.Keys)
            {
                if (shuffledArray[i].Equals(eventPlaceDic[key].eventPlace))
                {
                    list.Add(key);
                }
            }

            if (list.Count == 0)
            {
                //鍵おける場所がない
                continue;
            }

            // One random event number from that place becomes the key position.
            int rnd = GetRandom(list);

            Debug.Log("メスの場所：" + rnd);
            GameData.GetInstance().SetKeyPlaceList(rnd);
        }


        //ランダムでイベントを配置
        Dictionary<int, bool> keyDic = GameData.GetInstance().GetKeyPlaceList();
        // All event numbers are shuffled, and numbers holding a key are skipped, so no event
        // shares a spot with a key.
        int[] keyArray = new int[eventPlaceDic.Keys.Count];
        eventPlaceDic.Keys.CopyTo(keyArray, 0);

        int[] shuffledKeyArray = Shuffle(keyArray);

        int count = 0;
        for (int i = 0; i < shuffledKeyArray.Length; i++)
        {
            if (keyDic.ContainsKey(shuffledKeyArray[i]))
            {
                //メスがある場所にイベントいれない
                continue;
            }

            int rnd = shuffledKeyArray[i];
            GameData.GetInstance().SetEventPlaceList(rnd);
            Debug.Log("イベントの場所：" + rnd);
            count++;
            // count reaches 8 on the eighth placement and the loop breaks, so at most eight event
            // places are registered. There are fewer when not enough free numbers exist.
            if (7 < count)
            {
                //イベントの数は最大8
                break;
            }
        }
    }

    public void SetBackground()
    {
        Dictionary<string, SceneData.Param> scenceDic = GameData.GetInstance().GetMiniGameSceneDic();
        if (string.Empty != GameData.GetInstance().MGameSceneString && !scenceDic.ContainsKey(GameData.GetInstance().MGameSceneString))
        {
            Debug.Log("そんなシーンない：" + GameData.GetInstance().MGameSceneString);
            return;
        }

        // A camera_fov of 0 marks a flat scene: the 3D camera and view are hidden and the texture
        // is shown as a sprite on the EventCanvas Image. Any other value sets up the 3D view with
        // that field of view and yaw and hides the Image.
        if(scenceDic[GameData.GetInstance().MGameSceneString].camera_fov == 0)
        {
            // GameObject.Find returns only active objects, so these null checks let this run when
            // the objects are already hidden or absent.
            if (null != GameObject.Find("CameraObject"))
            {
                GameObject.Find("CameraObject").SetActive(false);
            }

            //全体イベント用
            if (null != GameObject.Find("View"))
            {
                GameObject.Find("View").SetActive(false);
            }

            //背景１を探してほかのマップかの判断
            Sprite[] masterSpriteArray = Resources.LoadAll<Sprite>("Background/Background");
            // The sprite is looked up in the Background sheet first and, when it is not there, in
            // Background2.
            if (null != Array.Find<Sprite>(masterSpriteArray, (Sprite sprite) => sprite.name.Equals(scenceDic[GameData.GetInstance().MGameSceneString].texture_name)))
            {
                EventCanvas.transform.FindChild("Image").GetComponent<Image>().sprite = Array.Find<Sprite>(masterSpriteArray, (Sprite sprite) => sprite.name.Equals(scenceDic[GameData.GetInstance().MGameSceneString].texture_name));
            }
            else
            {
                //２を探して
                masterSpriteArray = Resources.LoadAll<Sprite>("Background/Background2");
                EventCanvas.transform.FindChild("Image").GetComponent<Image>().sprite = Array.Find<Sprite>(masterSpriteArray, (Sprite sprite) => sprite.name.Equals(scenceDic[GameData.GetInstance().MGameSceneString].texture_name));
            }
            EventCanvas.transform.FindChild("Image").GetComponent<Image>().enabled = true;

            if (string.Empty != scenceDic[GameData.GetInstance().MGameSceneString].touch_prefab)
            {
                // The scene's touch prefab, when named, goes under the EventCanvas in flat scenes
                // and under View in 3D scenes.
                GameObject tap = (GameObject)Instantiate(Resources.Load("Prefab/MiniGame/Touch/" + scenceDic[GameData.GetInstance().MGameSceneString].touch_prefab), Vector3.zero, Quaternion.identity);
                tap.transform.SetParent(EventCanvas.transform, false);
            }
        }
        else
        {
            GameObject.Find("CameraObject/Main Camera").GetComponent<Camera>().fieldOfView = scenceDic[GameData.GetInstance().MGameSceneString].camera_fov;
            // Only the y rotation comes from camera_rotate, which turns the camera inside the
            // textured View/Sphere.
            GameObject.Find("CameraObject").transform.eulerAngles = new Vector3(0, scenceDic[GameData.GetInstance().MGameSceneString].camera_rotate, 0);


            Texture2D tex2d = Resources.Load("Background/" + scenceDic[GameData.GetInstance().MGameSceneString].texture_name) as Texture2D;
            GameObject.Find("View/Sphere").GetComponent<MeshRenderer>().material.mainTexture = tex2d;

			//EventCanvasの背景は消す
			EventCanvas.transform.FindChild("Image").GetComponent<Image>().enabled = false;

            if (string.Empty != scenceDic[GameData.GetInstance().MGameSceneString].touch_prefab)
            {
                GameObject tap = (GameObject)Instantiate(Resources.Load("Prefab/MiniGame/Touch/" + scenceDic[GameData.GetInstance().MGameSceneString].touch_prefab), Vector3.zero, Quaternion.identity);
                tap.transform.SetParent(GameObject.Find("View").transform, false);
            }
        }

        //トイレと院長室では懐中電灯入れる
        if (GameData.GetInstance().GetMGameNowPlaceKey().Equals("WC") || GameData.GetInstance().GetMGameNowPlaceKey().Equals("StaffRoom"))
        {
            // The flashlight is chosen by the current place key, not by the scene, so every WC or
            // StaffRoom scene gets one. It goes under the EventCanvas in flat and 3D scenes alike.
            GameObject light = (GameObject)Instantiate(Resources.Load("Prefab/FLASH_LIGHT"), Vector3.zero, Quaternion.identity);
            light.name = "FLASH_LIGHT";
            light.transform.SetParent(EventCanvas.transform, false);
        }
    }

    private void SetScnene()
    {
        // TAP_OBJECT is created with no parent on every call.
        GameObject TapObj = (GameObject)Instantiate(Resources.Load("Prefab/TAP_OBJECT"), Vector3.zero, Quaternion.identity);

        //中身を取得して処理入れる
        Dictionary<string, SceneData.Param> scenceDic = GameData.GetInstance().GetMiniGameSceneDic();

        //棺桶、外は触れられない
        if (scenceDic[GameData.GetInstance().MGameSceneString].camera_fov == 0)
        {
            // Flat scenes start with touch off and 3D scenes with touch on; SetEvent and EndEvent
            // change this flag later.
            GameData.GetInstance().CanTouchFlg = false;
        }
        else
        {
            GameData.GetInstance().CanTouchFlg = true;
        }

        //環境音つける
        if (string.Empty != scenceDic[GameData.GetInstance().MGameSceneString].bgm_name)
        {
            SoundController.GetInstance().PlayEnvironmentalBGM(scenceDic[GameData.GetInstance().MGameSceneString].bgm_name, scenceDic[GameData.GetInstance().MGameSceneString].bgm_vol);
        }
        else
        {
            //環境音がない時は止める
            SoundController.GetInstance().StopEnvironmentalBGM();
            // An empty bgm_name both stops and resets the ambient sound.
            SoundController.GetInstance().ResetEnvironmentalBGM();
        }
    }

    //ゲームに入ったとき一回だけ使用
    private void DisplayHowToUse()
    {
        //タイマーを止める
        GameObject.Find("Canvas/Base/Text").GetComponent<MiniGameTimerManager>().isStop = true;

        // Start calls this only on the first entry. The timer stopped above is not restarted here.
        GameObject HowToUse = (GameObject)Instantiate(Resources.Load("Prefab/MiniGame/Event/PREFAB_TUTORIAL"), Vector3.zero, Quaternion.identity);
        HowToUse.name = "PREFAB_TUTORIAL";
        HowToUse.transform.SetParent(GameObject.Find("Canvas").transform, false);
    }

    //EventのMGameSceneで実行するもの
    public bool SetEvent(string key)
    {
        // An empty key returns false and leaves the current chain, flags and step number as they
        // were.
        if (string.Empty == key)
        {
            return false;
        }

        eventKey = key;

		//とりあえず終わるまで触ったりしない
		GameData.GetInstance().CanTouchFlg = false;
		// Touch, UI and back button stay locked until an EndEvent step of the chain releases them.
		GameData.GetInstance().CanPushUIFlg = false;

		//戻るボタンのカバー
		EventCanvasBackBtn.SetActive(false);

		//イベントチェック用辞書削除
		eventDic.Clear();

		//イベントのNo初期化
		eventNo = 1;

		//イベント取得
		foreach (EventData.Param param in eventData.list)
		{
			// Only rows with this key are kept. A repeated step number keeps the first row and
			// logs an error.
			if(param.event_key.Equals(key))
			{
                if (!eventDic.ContainsKey(param.no))
				{
					eventDic.Add(param.no, param);
				}
				else
				{
					Debug.LogError("イベントのキー重なってるっぽい:" + key + ":" + param.no);
				}
			}
		}

        Debug.Log("スタートイベント：" + eventKey);
        // SetEvent only prepares the chain; the caller runs it with StartEvent.
        return true;
    }

	
	//始まりのStartEvent用
	public void StartEvent()
	{
		// With no chain selected nothing runs. A missing step number logs an error and ends the
		// chain there.
		if (string.Empty == eventKey)
		{
			return;
		}

		//nullチェックしてnullならエラー吐いて終了
		if (!eventDic.ContainsKey(eventNo))
		{
			Debug.LogError("イベントキー飛んでる？:" + eventNo + " event_key:" + eventKey);
			return;
		}

		//イベント起動

		string context = eventDic[eventNo].event_content;
        // The step's event_content picks the handler, which gets the row's content and other
        // columns. Immediate handlers advance at once through AdvanceEvent, PutDelay advances from
        // a timer, CreatePrefab does not advance, and EndEvent advances only with isNext.
        if (define.EVE_CREATE_PREFAB.Equals(context))
        {
            CreatePrefab(eventDic[eventNo].content, eventDic[eventNo].other);
        }
        else if (define.EVE_END_EVENT.Equals(context))
        {
            EndEvent(eventDic[eventNo].content);
        }
        else if(define.EVE_CONTENT_FULL_IMAGE.Equals(context))
        {
            DisplayFullImage(eventDic[eventNo].content, eventDic[eventNo].other);
        }
        else if (define.EVE_PLAY_SE.Equals(context))
        {
            PlaySE(eventDic[eventNo].content, eventDic[eventNo].other);
        }
        else if (define.EVE_VIBRATE.Equals(context))
        {
            StartVibrate(eventDic[eventNo].content);
        }
        else if (define.EVE_CAMERA_SHAKE.Equals(context))
        {
            ShakeCamera(eventDic[eventNo].content);
        }
        else if (define.EVE_DELAY.Equals(context))
        {
            PutDelay(eventDic[eventNo].content);
        }
        else if (define.EVE_SET_BACK_BTN_EVENT.Equals(context))
        {
            SetBackBtnEvent(eventDic[eventNo].content);
        }
        else if (define.EVE_SPECIAL_EVENT.Equals(context))
        {
            // A special step with any other content does nothing and does not advance, so the
            // chain waits there.
            if(eventDic[eventNo].content.Equals("MortuaryCoffin"))
            {
                MortuaryCoffinEventController();
            }
        }
        else
        {
            // Unknown step types are skipped.
            AdvanceEvent();
        }
	}

	//No(番号)を１足してから次に進む用
	public void AdvanceEvent()
	{
		// Each immediate step adds a nested StartEvent call, so a run of immediate steps all
		// executes within one call.
		eventNo++;
		StartEvent();
	}

    //EventのCanvas終了時
    public void EndEvent(string allPram, string eventName = "")
    {
        // allPram is a comma-separated flag list matched token by token with List.Contains, so
        // flags must be written exactly and without spaces. "isNext,isNotUI" sets both flags, but
        // "isNext, isNotUI" sets only isNext. An empty string yields one empty token and no flags.
        string[] prams = (allPram.ToString()).Split(',');
        List<string> strList = new List<string>();
        strList.AddRange(prams);

        //渡された引数で処理を分ける

        //PrefabちゃんDestoryしないで
        if(strList.Contains("isNotEndPrefab"))
        {
            Debug.Log("Prefab消さない");
        }
        else
        {
            Debug.Log("Prefab消す");
            // Every object under the EventCanvas that handles EndEventInDestoryPrefabOnly gets the
            // message; objects without that method are ignored.
            EventCanvas.gameObject.BroadcastMessage("EndEventInDestoryPrefabOnly", SendMessageOptions.DontRequireReceiver);
        }

        Dictionary<string, SceneData.Param> scenceDic = GameData.GetInstance().GetMiniGameSceneDic();

		// With isDspBackBtn, the back button is shown only while the canvas Image is showing. A
		// flat scene with the Image off changes nothing. In the remaining case the button stays
		// hidden and the Image follows isNotEndEventCanvas.
		if(strList.Contains("isDspBackBtn"))
		{
			//戻るボタン表示
			if (EventCanvas.transform.FindChild("Image").GetComponent<Image>().isActiveAndEnabled)
			{
				EventCanvasBackBtn.SetActive(true);
			}
			else if(!EventCanvas.transform.FindChild("Image").GetComponent<Image>().isActiveAndEnabled && scenceDic[GameData.GetInstance().MGameSceneString].camera_fov == 0)
			{
				//何もしない
			}
			else
			{
                if (strList.Contains("isNotEndEventCanvas"))
                {
                    EventCanvas.transform.FindChild("Image").GetComponent<Image>().enabled = true;
                }
                else
                {
                    EventCanvas.transform.FindChild("Image").GetComponent<Image>().enabled = false;
                }
            }
		}
		else 
		{
			//戻るボタン非表示
			EventCanvasBackBtn.SetActive(false);

			//Imageをけす前に、棺桶開いてればImageけさない
			if(scenceDic[GameData.GetInstance().MGameSceneString].camera_fov == 0)
			{
				// Flat scenes keep the Image on whatever the flags say, because SetBackground put
				// their background there.
				EventCanvas.transform.FindChild("Image").GetComponent<Image>().enabled = true;
			}
            else if (strList.Contains("isNotEndEventCanvas"))
            {
                EventCanvas.transform.FindChild("Image").GetComponent<Image>().enabled = true;
            }
            else
            {
                //終了時はImage閉じる
                EventCanvas.transform.FindChild("Image").GetComponent<Image>().enabled = false;
            }
		}

        // Runs after the canvas state is settled. SetHorrorEvent may start a new chain from inside
        // this call; that chain then holds touch and UI and goes on by itself.
        string endEventKey = eventKey;
        // SetKeyImg runs before SetHorrorEvent, so the key is placed for the chain that just ended
        // while eventKey still holds its key.
        SetKeyImg();
        SetHorrorEvent();
        if (!endEventKey.Equals(eventKey))
        {
            return;
        }

        //触れなくする
        if (strList.Contains("isNotTouch"))
        {
            // Touch and UI are both re-enabled unless a flag says otherwise, so an EndEvent with
            // no flags unlocks both.
            GameData.GetInstance().CanTouchFlg = false;
        }
        else
        {
            GameData.GetInstance().CanTouchFlg = true;
        }

        //UI押せなくする
        if (strList.Contains("isNotUI"))
        {
            GameData.GetInstance().CanPushUIFlg = false;
        }
        else
        {
            GameData.GetInstance().CanPushUIFlg = true;
        }

        //つぎのイベントに進む
        if (strList.Contains("isNext"))
        {
            // isNext continues the same chain with its next step instead of finishing it.
            AdvanceEvent();
        }
    }

    //鍵あるか確認して設置
    private void SetKeyImg()
    {
        //鍵の場所見てないか
        Dictionary<int, bool> keyPosDic = GameData.GetInstance().GetKeyPlaceList();
        // A true value means the key at that place has been taken; GetKey sets it through
        // SetKeyFlg.
        foreach (int key in keyPosDic.Keys)
        {
            if (!eventPlaceDic.ContainsKey(key))
            {
                //マスターデータにそのキーがない
                continue;
            }


            // At a place belonging to the current chain, a key already taken ends the whole
            // search. Otherwise a PREFAB_KEY is placed at that place's keyX and keyY on the
            // EventCanvas, and the search goes on.
            if (eventKey.Equals(eventPlaceDic[key].eventKey))
            {
                if (keyPosDic[key])
                {
                    //もう処理終えたなら何もせず帰る
                    return;
                }

                //合致したらメスを体に生成
                GameObject key_prefab = (GameObject)Instantiate(Resources.Load("Prefab/MiniGame/Event/PREFAB_KEY"), Vector3.zero, Quaternion.identity);
                key_prefab.transform.SetParent(EventCanvas.transform, false);
                key_prefab.transform.SetLocalPosition(eventPlaceDic[key].keyX, eventPlaceDic[key].keyY);
            }
        }
    }

    //確率ホラーのイベント探し追加
    private void SetHorrorEvent()
    {
        Dictionary<int, bool> placeDic = GameData.GetInstance().GetEventPlaceList();

        // The loop walks a copy of the keys, so changes to the place list made during the loop do
        // not disturb it.
        List<int> keyList = new List<int>(placeDic.Keys);
        foreach(int key in keyList)
        {
            if(!eventPlaceDic.ContainsKey(key))
            {
                //マスターデータにそのキーがない
                continue;
            }

            // A place whose flag is already set is skipped, and the flag is set before its chain
            // starts, so each place's horror chain runs at most once. The chain key is the current
            // key plus _HORROR, so X becomes X_HORROR. Only the first match starts.
            if(eventKey.Equals(eventPlaceDic[key].horrorEventKey))
            {
                //フラグたってない時だけ来てほしい
                if(placeDic[key])
                {
                    continue;
                }

                GameData.GetInstance().SetEventPlaceFlg(key);
                SetEvent(eventKey + "_HORROR");
                StartEvent();
                break;
            }
        }
    }


    //鍵取った時の処理
    public void GetKey()
    {
        // Only the first key place matching the current chain is marked as taken. The count that
        // follows covers every taken key, including those from earlier chains.
        Dictionary<int, bool> keyDic = GameData.GetInstance().GetKeyPlaceList();
        int nowGetKeyCount = 0;

        foreach (int key in keyDic.Keys)
        {
            if (eventKey.Equals(eventPlaceDic[key].eventKey))
            {
                //見つかった位置のフラグを立てる
                GameData.GetInstance().SetKeyFlg(key);
                //画面の方も表示直す
                GameObject.Find("Canvas").GetComponent<MiniGameUIManager>().SetKeyImg();
                break;
            }
        }

        //取った鍵の数をとる
        foreach (int key in keyDic.Keys)
        {
            if(keyDic[key])
            {
                nowGetKeyCount++;
            }
        }

        //鍵の取得数で処理変える
        if (1 == nowGetKeyCount)
        {
            // The first and second key each switch the background music. The effect position
            // follows the count: the second key gives DisplayEffect(2), shown at x 0.06.
            SoundController.GetInstance().PlayBGMWithVolume("121", 1);
        }
        else if (2 == nowGetKeyCount)
        {
            SoundController.GetInstance().PlayBGMWithVolume("143", 0.8f);
        }

        GameObject.Find("KeyEffect").GetComponent<KeyEffectScript>().DisplayEffect(nowGetKeyCount);


        // The third key ends the game: timer, input and sounds stop, and two seconds later
        // MiniGameEnd is placed under the Canvas.
        if(nowGetKeyCount == 3)
        {
            GameObject.Find("Canvas/Base/Text").GetComponent<MiniGameTimerManager>().isStop = true;
            GameData.GetInstance().CanTouchFlg = false;
            GameData.GetInstance().CanPushUIFlg = false;
            SoundController.GetInstance().StopEnvironmentalBGM();
            SoundController.GetInstance().StopBGM();
            Observable.Timer(TimeSpan.FromSeconds(2)).Subscribe(_ =>
                           {
                               GameObject gobj = (GameObject)Instantiate(Resources.Load("Prefab/MiniGame/MiniGameEnd"), Vector3.zero, Quaternion.identity);
                               gobj.name = "MiniGameEnd";
                               gobj.transform.SetParent(GameObject.Find("Canvas").transform, false);
                           });

        }
    }

    //キャンバス内の戻るボタン押した時の処理
    public void OnReturnBtnFromEventCanvas()
    {
        //触れないとき通さない
        if (!GameData.GetInstance().CanTouchFlg)
        {
            // While touch is off, during a chain or with a header popup open, the back button does
            // nothing.
            return;
        }

        if (string.Empty != backBtnEvent)
        {
            //イベント変更が必要な場合はここで変更して起動
            SetEvent(backBtnEvent);
            // Cleared before StartEvent, so a back button event that the chain sets stays.
            backBtnEvent = string.Empty;
            StartEvent();
            return;
        }

        //念のためキー消す
        eventKey = string.Empty;

        //ちょい時間置いて
        Observable.Timer(TimeSpan.FromSeconds(0.2f)).Subscribe(_ =>
		{
			//戻る処理
			EndEvent(string.Empty);
		});

    }

    //プレハブ作って設置
    //parentInfo
    //空 : EventCanvasの子にする
    //first : 親を設定しない
    //数字 : EventCanvasの子にしてその順番に配置
    //その他 : その名前のオブジェクトの子にする
    private void CreatePrefab(string prefabName, string parentInfo)
    {
        // The clone keeps the prefab's own stored position and rotation and takes the prefab name,
        // so FindChild can find it by that name. MortuaryCoffinEventController finds
        // PREFAB_OPEN_COFFIN this way. CreatePrefab does not advance the chain.
        GameObject prefab = (GameObject)Resources.Load("Prefab/MiniGame/Event/" + prefabName);
        GameObject go = (GameObject)Instantiate(prefab, prefab.transform.position, prefab.transform.rotation);
        go.name = prefabName;

        int i = 0;
        if (parentInfo == string.Empty)
        {
            go.transform.SetParent(EventCanvas.transform, false);
        }
        else if (parentInfo.Equals("first"))
        {
            //いまのとこ何も入れてない
        }
        else if (int.TryParse((parentInfo), out i))
        {
            go.transform.SetParent(EventCanvas.transform, false);
            // A number sets the sibling index, which sets UI draw order: with "0" the clone
            // becomes the first child and is drawn behind the others.
            go.transform.SetSiblingIndex(i);
        }
        else
        {
            // Any other text goes to GameObject.Find, which must find an active object of that
            // name.
            go.transform.SetParent(GameObject.Find(parentInfo).transform, false);
        }
    }

    //EventCanvasのImageを設置
    private void DisplayFullImage(string spriteName, string atlasName)
    {
        //EventCanvasも表示する
        EventCanvas.transform.FindChild("Image").GetComponent<Image>().enabled = true;

        //指定のアトラスになければMiniGameAtlasから探す
        if (!SetAtlasSprite.SetSprite(EventCanvas.transform.FindChild("Image").gameObject, "Event/" + atlasName, spriteName, false))
        {
            // When the sprite is not in the Event atlas named by atlasName, Event/MiniGameAtlas is
            // tried instead. The chain advances either way.
            SetAtlasSprite.SetSprite(EventCanvas.transform.FindChild("Image").gameObject, "Event/MiniGameAtlas", spriteName, false);
        }

        AdvanceEvent();
    }

    //SE再生
    private void PlaySE(string seName, string strVol)
    {
        // Volume comes from the other column: "0.5" plays at 0.5, while "0", empty or unparsable
        // text plays at 1.
        float vol = 0;
        if (float.TryParse(strVol, out vol))
        {
            if(vol == 0)
            {
                vol = 1;
            }
            SoundController.GetInstance().PlaySEWithVolume(seName, vol);
        }
        else
        {
            SoundController.GetInstance().PlaySEWithVolume(seName, 1f);
        }

        AdvanceEvent();
    }

    //バイブ起動
    private void StartVibrate(string strSec)
    {
        //端末にバイブレーション機構がない場合
        if(!GameData.GetInstance().IsVIBRATE)
        {
            // Devices without vibration skip the step but keep the chain going.
            AdvanceEvent();
            return;
        }

        int sec = 0;
        if (int.TryParse((strSec), out sec))
        {
            // The chain advances before the vibration starts, so any following immediate steps run
            // first. A bad number logs an error, and the chain stops here.
            AdvanceEvent();
            Handheld.Vibrate();
            VibrateScript.vibrate(sec);
        }
        else
        {
            Debug.LogError("StartVibrate の値が変: EVENT:" + eventKey + " NO:" + eventNo);
        }
    }

    //カメラ振動とバイブ
    private void ShakeCamera(string context)
    {
        float time = 0;
        if (float.TryParse((context), out time))
        {
            // The content is the shake time in seconds. The camera shakes by 0.5 on x and y for
            // that time, and StartVibrate("1") then advances the chain. An unparsable time skips
            // shaking and vibration and just advances.
            EventCanvas.BroadcastMessage("Shake", SendMessageOptions.DontRequireReceiver);

            iTween.ShakePosition(GameObject.Find("CameraObject/Main Camera"), iTween.Hash("x", 0.5f, "y", 0.5f, "time", time));

            StartVibrate("1");

        }
        else
        {
            AdvanceEvent();
        }
    }

    //ディレイ実行
    private void PutDelay(string strDelaySec)
    {
        float delaySec = 0;
        // The invariant culture makes "1.5" mean one and a half seconds on every device locale.
        // AddTo(this) ties the timer to this component, so destroying it drops the pending
        // advance.
        if(float.TryParse(strDelaySec, NumberStyles.Float, CultureInfo.InvariantCulture, out delaySec))
        {
            Observable.Timer(TimeSpan.FromSeconds(delaySec)).Subscribe(_ =>
            {
                AdvanceEvent();
            }).AddTo(this);
        }
        else
        {
            Debug.LogError("ディレイの時間がfloatにできません:" + delaySec +" EVENT:" + eventKey + " NO:" + eventNo);
            // A bad delay still advances at once.
            AdvanceEvent();
        }
    }

    //もどるボタンのイベントを変える
    private void SetBackBtnEvent(string eventName)
    {
        // The stored name waits for OnReturnBtnFromEventCanvas, while the chain goes on at once.
        backBtnEvent = eventName;
        AdvanceEvent();
    }

    //棺桶に入ってる人をランダムで決める
    private void MortuaryCoffinEventController()
    {
        EventCanvas.transform.FindChild("Image").GetComponent<Image>().enabled = true;

        // Range with ints excludes 8, so one of coffin_1 to coffin_7 from MiniGameAtlas2 is shown.
        int number = UnityEngine.Random.Range(1, 8);
        SetAtlasSprite.SetSprite(EventCanvas.transform.FindChild("Image").gameObject, "Event/MiniGameAtlas2", "coffin_" + number, false);

        if(null != EventCanvas.transform.FindChild("PREFAB_OPEN_COFFIN"))
        {
            // The open-coffin prefab, if present, is removed before the chain advances.
            Destroy(EventCanvas.transform.FindChild("PREFAB_OPEN_COFFIN").gameObject);
        }

        AdvanceEvent();
    }
}
