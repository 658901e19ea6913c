/*
 * Loads the master tables from Resources only when they are first needed, and keeps the save state
 * in PlayerPrefs behind one instance that is made on the first GetInstance call. The constructor
 * reads every saved value with a default. Progress setters write through to PlayerPrefs and call
 * Save at once, and each list is stored as one comma-joined string per key. Scene lookups go
 * through dictionaries keyed by scene name, while event, item and text lookups search the loaded
 * lists. Mini-game key and event places, play time, the touch flags and the recovery counter live
 * only in memory.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// ゲームデータ: マスターデータ(Resources/Xml/Data)とセーブデータ(PlayerPrefs)の窓口。
/// 進行状況は変更のたびに保存し、AllInit で最初のシーンからやり直す。
/// </summary>
public class GameData {
	//セーブのキー
	private const string KEY_SCENE = "SceneString";
	private const string KEY_FLG = "EventFlg";
	private const string KEY_ITEM = "Item";
	private const string KEY_ARCHIVE = "Archive";
	private const string KEY_SET_ITEM = "SetItem";
	private const string KEY_MAIL_NO = "MailNo";
	private const string KEY_DIAGNOSIS = "DiagnosisPlace";
	private const string KEY_MAGATAMA = "FreeMagatama";
	private const string KEY_ACHIEVEMENT = "Achievement";
	private const string KEY_CLEAR_COUNT = "ClearCount";
	private const string KEY_VIBRATE = "IsVIBRATE";

	private static GameData instance;

	//マスターデータ
	private EventData eventData;
	private EventNameData eventNameData;
	private ItemData itemData;
	private Dictionary<string, SceneData.Param> sceneDic;
	private Dictionary<string, SceneData.Param> miniGameSceneDic;
	private Dictionary<string, AchievementData.Param> achievementDic;

	//セーブデータ
	private string sceneString;
	private List<string> eventFlgs;
	private List<string> items;
	private List<string> archives;
	private List<string> achievements;
	private string setItem;
	private int mailNo;
	private string diagnosisPlace;
	private int freeMagatama;
	private int clearCount;
	private bool isVibrate;

	//ミニゲームの鍵とイベントの場所(eventNo → 取った/起きた)
	private Dictionary<int, bool> keyPlaceList = new Dictionary<int, bool>();
	private Dictionary<int, bool> eventPlaceList = new Dictionary<int, bool>();

	//保存しないもの
	public bool CanTouchFlg { get; set; }
	public bool CanPushUIFlg { get; set; }
	public bool IsAds { get; set; }
	public string MGameSceneString { get; set; }
	public float PlayTime { get; set; }
	//次の勾玉の回復までに数えた秒数(シーンをまたいで残す)
	public float RecoveryCount { get; set; }

	public static GameData GetInstance(){
		if (null == instance) {
			instance = new GameData();
		}
		return instance;
	}

	/// <summary>
	/// Every saved value falls back to a default when its key is missing: the first scene of
	/// SceneData, empty lists and strings, zero mail and clear counts, a full MAX_FREE_MAGATAMA and
	/// vibration on. The scene master is loaded here even when a scene was saved, because the
	/// default argument is evaluated first.
	/// </summary>
	private GameData(){
		CanTouchFlg = true;
		CanPushUIFlg = true;
		MGameSceneString = string.Empty;

		//セーブがなければ最初のシーンから
		sceneString = PlayerPrefs.GetString(KEY_SCENE, GetFirstScene(GetSceneDic()));
		eventFlgs = LoadList(KEY_FLG);
		items = LoadList(KEY_ITEM);
		archives = LoadList(KEY_ARCHIVE);
		achievements = LoadList(KEY_ACHIEVEMENT);
		setItem = PlayerPrefs.GetString(KEY_SET_ITEM, string.Empty);
		mailNo = PlayerPrefs.GetInt(KEY_MAIL_NO, 0);
		diagnosisPlace = PlayerPrefs.GetString(KEY_DIAGNOSIS, string.Empty);
		freeMagatama = PlayerPrefs.GetInt(KEY_MAGATAMA, TimerController.MAX_FREE_MAGATAMA);
		clearCount = PlayerPrefs.GetInt(KEY_CLEAR_COUNT, 0);
		isVibrate = 1 == PlayerPrefs.GetInt(KEY_VIBRATE, 1);
	}

	//進行状況を消して最初のシーンへ(アチーブメント、クリア回数、設定は残す)
	public void AllInit(){
		// Setters are used instead of fields so that each reset value is written to PlayerPrefs;
		// the in-memory mini-game places are left as they are.
		SceneString = GetFirstScene(GetSceneDic());
		eventFlgs.Clear();
		SaveList(KEY_FLG, eventFlgs);
		items.Clear();
		SaveList(KEY_ITEM, items);
		archives.Clear();
		SaveList(KEY_ARCHIVE, archives);
		SetItem = string.Empty;
		MailNo = 0;
		DiagnosisPlace = string.Empty;
		InitFreeMagatamaData();
	}

	/*===================================
		シーン
	===================================*/
	public string SceneString {
		get { return sceneString; }
		set { sceneString = value; SaveString(KEY_SCENE, value); }
	}

	public Dictionary<string, SceneData.Param> GetSceneDic(){
		if (null == sceneDic) {
			sceneDic = CreateSceneDic("Xml/Data/SceneData");
		}
		return sceneDic;
	}

	/// <summary>
	/// An unknown or empty saved scene gives an empty place key, not null.
	/// </summary>
	public string GetNowPlaceKey(){
		SceneData.Param param = GetSceneParam(GetSceneDic(), sceneString);
		return null == param ? string.Empty : param.place;
	}

	public string GetNowMapFloor(){
		SceneData.Param param = GetSceneParam(GetSceneDic(), sceneString);
		return null == param ? string.Empty : param.floor;
	}

	//場所のシーン(place_no → scene)
	public Dictionary<int, string> GetPlaceSceneArray(string place){
		// Only the first row for each place_no is kept, so a later row with the same number is
		// ignored.
		Dictionary<int, string> place_array = new Dictionary<int, string>();
		foreach (SceneData.Param param in GetSceneDic().Values) {
			if (param.place.Equals(place) && !place_array.ContainsKey(param.place_no)) {
				place_array.Add(param.place_no, param.scene);
			}
		}
		return place_array;
	}

	//移動できるシーンか(決定フラグがないか、立っている)
	public bool IsSceneDecisionFlg(string scene){
		SceneData.Param param = GetSceneParam(GetSceneDic(), scene);
		// An unknown scene can never be moved to; a known scene with an empty decision_flg can
		// always be moved to.
		return null != param && (string.Empty == param.decision_flg || GetEventFlg(param.decision_flg));
	}

	/*===================================
		イベント
	===================================*/
	public bool GetEventFlg(string flg){
		return eventFlgs.Contains(flg);
	}

	public void SetEventFlg(string flg){
		AddToList(eventFlgs, KEY_FLG, flg);
	}

	//TEXT_のメッセージ
	public string GetTextEventContext(string key){
		if (null == eventData) {
			eventData = Resources.Load<EventData>("Xml/Data/EventData");
		}
		// A missing key returns an empty string, as the other master lookups below do.
		EventData.Param param = eventData.list.Find(p => p.event_key.Equals(key));
		return null == param ? string.Empty : param.content;
	}

	//配置シーン(行がなければnull)
	public string[] GetEventScene(string name){
		EventNameData.Param param = GetEventNameParam(name);
		// An empty scene column splits into one empty string, not an empty array; null means there
		// is no row at all.
		return null == param ? null : param.scene.Split(',');
	}

	public string GetStartEventNotFlg(string name){
		EventNameData.Param param = GetEventNameParam(name);
		return null == param ? string.Empty : param.not_flg;
	}

	public string GetStartEventFlg(string name){
		EventNameData.Param param = GetEventNameParam(name);
		return null == param ? string.Empty : param.start_flg;
	}

	public int GetEventTouchCount(string name){
		EventNameData.Param param = GetEventNameParam(name);
		return null == param ? 0 : param.touch_count;
	}

	public bool IsVIBRATE {
		get { return isVibrate; }
		// Stored as 1 or 0, and read back as true only for 1.
		set { isVibrate = value; SaveInt(KEY_VIBRATE, value ? 1 : 0); }
	}

	/*===================================
		アイテム、アーカイブ
	===================================*/
	public void SetItemGet(string key){
		AddToList(items, KEY_ITEM, key);
	}

	public bool GetItem(string key){
		return items.Contains(key);
	}

	public void DeleteItem(string key){
		// Saves even when the key was not held.
		items.Remove(key);
		SaveList(KEY_ITEM, items);
	}

	//使用中のアイテム
	public string SetItem {
		get { return setItem; }
		set { setItem = value; SaveString(KEY_SET_ITEM, value); }
	}

	public Dictionary<string, bool> GetItemDic(){
		return GetHasDic("item_", items);
	}

	public string GetItemDetailName(string key){
		ItemData.Param param = GetItemParam(key);
		return null == param ? string.Empty : param.name;
	}

	public string GetItemDetailContext(string key){
		ItemData.Param param = GetItemParam(key);
		return null == param ? string.Empty : param.detail;
	}

	public string GetMatchItemKey(string key){
		ItemData.Param param = GetItemParam(key);
		return null == param ? string.Empty : param.match_item;
	}

	public string GetMatchedItemName(string key){
		ItemData.Param param = GetItemParam(key);
		return null == param ? string.Empty : param.matched_item;
	}

	public bool isDeleteMatchedItem(string key){
		ItemData.Param param = GetItemParam(key);
		// False when the item has no master row.
		return null != param && param.delete_flg;
	}

	public string GetMatchItemEvent(string key){
		ItemData.Param param = GetItemParam(key);
		return null == param ? string.Empty : param.match_event;
	}

	public void SetArchiveGet(string key){
		AddToList(archives, KEY_ARCHIVE, key);
	}

	public bool GetArchive(string key){
		return archives.Contains(key);
	}

	public Dictionary<string, bool> GetHasArchiveDic(){
		return GetHasDic("archive_", archives);
	}

	/*===================================
		アチーブメント、記録
	===================================*/
	public void SetAchievement(string no){
		AddToList(achievements, KEY_ACHIEVEMENT, no);
	}

	public bool IsAchievement(string no){
		return achievements.Contains(no);
	}

	public Dictionary<string, AchievementData.Param> GetAchievementDic(){
		if (null == achievementDic) {
			achievementDic = new Dictionary<string, AchievementData.Param>();
			// Built once on first use; for a duplicate no, the first row wins.
			foreach (AchievementData.Param param in Resources.Load<AchievementData>("Xml/Data/AchievementData").list) {
				if (!achievementDic.ContainsKey(param.no)) {
					achievementDic.Add(param.no, param);
				}
			}
		}
		return achievementDic;
	}

	public string GetAndroidAchievementID(string no){
		AchievementData.Param param;
		return GetAchievementDic().TryGetValue(no, out param) ? param.android_id : string.Empty;
	}

	public int ClearCount {
		get { return clearCount; }
		set { clearCount = value; SaveInt(KEY_CLEAR_COUNT, value); }
	}

	//最初に探索した場所
	public string DiagnosisPlace {
		get { return diagnosisPlace; }
		set { diagnosisPlace = value; SaveString(KEY_DIAGNOSIS, value); }
	}

	public int MailNo {
		get { return mailNo; }
		set { mailNo = value; SaveInt(KEY_MAIL_NO, value); }
	}

	/*===================================
		勾玉(無料の勾玉のみ)
	===================================*/
	public int GetAllMagatama(){
		return freeMagatama;
	}

	public void AddFreeMagatama(int num){
		// There is no upper cap here, so the count can rise past MAX_FREE_MAGATAMA.
		SetFreeMagatama(freeMagatama + num);
	}

	public void ReduceMagatama(int num){
		// Clamped at zero, so 2 minus 3 stores 0.
		SetFreeMagatama(Math.Max(0, freeMagatama - num));
	}

	public void InitFreeMagatamaData(){
		SetFreeMagatama(TimerController.MAX_FREE_MAGATAMA);
	}

	//時間での回復は上限まで(減らすことはない)
	public void RecoverFreeMagatama(int num){
		// With 3 held and 4 recovered, min(7, 5) gives 5; with 7 held, the result 5 is not larger,
		// so a count above the cap is kept.
		int recovered = Math.Min(freeMagatama + num, TimerController.MAX_FREE_MAGATAMA);
		if (freeMagatama < recovered) {
			SetFreeMagatama(recovered);
		}
	}

	private void SetFreeMagatama(int num){
		freeMagatama = num;
		SaveInt(KEY_MAGATAMA, num);
	}

	/*===================================
		ミニゲーム(保存しない)
	===================================*/
	public void SetMiniGameInitData(){
		// None of this is saved; it resets the in-memory mini-game state and sets the current
		// mini-game scene to the first key MiniGameSceneData enumerates.
		keyPlaceList.Clear();
		eventPlaceList.Clear();
		PlayTime = 0;
		MGameSceneString = GetFirstScene(GetMiniGameSceneDic());
	}

	public Dictionary<string, SceneData.Param> GetMiniGameSceneDic(){
		if (null == miniGameSceneDic) {
			miniGameSceneDic = CreateSceneDic("Xml/Data/MiniGameSceneData");
		}
		return miniGameSceneDic;
	}

	public string GetMGameNowPlaceKey(){
		SceneData.Param param = GetSceneParam(GetMiniGameSceneDic(), MGameSceneString);
		return null == param ? string.Empty : param.place;
	}

	//鍵(メス)の場所
	public void SetKeyPlaceList(int eventNo){
		// Registering a place again keeps its taken state instead of resetting it to false.
		if (!keyPlaceList.ContainsKey(eventNo)) {
			keyPlaceList.Add(eventNo, false);
		}
	}

	public Dictionary<int, bool> GetKeyPlaceList(){
		return keyPlaceList;
	}

	public void SetKeyFlg(int eventNo){
		// The indexer adds the number as taken even if it was never registered; SetEventPlaceFlg
		// below behaves the same way.
		keyPlaceList[eventNo] = true;
	}

	//ホラーイベントの場所
	public void SetEventPlaceList(int eventNo){
		if (!eventPlaceList.ContainsKey(eventNo)) {
			eventPlaceList.Add(eventNo, false);
		}
	}

	public Dictionary<int, bool> GetEventPlaceList(){
		return eventPlaceList;
	}

	public void SetEventPlaceFlg(int eventNo){
		eventPlaceList[eventNo] = true;
	}

	/*===================================
		内部処理
	===================================*/
	private static Dictionary<string, SceneData.Param> CreateSceneDic(string path){
		Dictionary<string, SceneData.Param> dic = new Dictionary<string, SceneData.Param>();
		foreach (SceneData.Param param in Resources.Load<SceneData>(path).list) {
			// For a duplicate scene name, the first row wins.
			if (!dic.ContainsKey(param.scene)) {
				dic.Add(param.scene, param);
			}
		}
		return dic;
	}

	private static SceneData.Param GetSceneParam(Dictionary<string, SceneData.Param> dic, string scene){
		SceneData.Param param;
		// TryGetValue leaves param null when the scene is missing, and the callers turn that into
		// empty strings or false.
		dic.TryGetValue(scene, out param);
		return param;
	}

	private static string GetFirstScene(Dictionary<string, SceneData.Param> dic){
		// Returns the first key the dictionary enumerates, or an empty string when the table has
		// no rows.
		foreach (string scene in dic.Keys) {
			return scene;
		}
		return string.Empty;
	}

	private EventNameData.Param GetEventNameParam(string name){
		if (null == eventNameData) {
			eventNameData = Resources.Load<EventNameData>("Xml/Data/EventNameData");
		}
		// The table is loaded once on first use, and List.Find returns null when no row matches.
		return eventNameData.list.Find(p => p.event_key.Equals(name));
	}

	private ItemData.Param GetItemParam(string key){
		return GetItemData().list.Find(p => p.key.Equals(key));
	}

	private ItemData GetItemData(){
		if (null == itemData) {
			itemData = Resources.Load<ItemData>("Xml/Data/ItemData");
		}
		return itemData;
	}

	//マスターの順に key → 持っているか
	private Dictionary<string, bool> GetHasDic(string prefix, List<string> has){
		Dictionary<string, bool> dic = new Dictionary<string, bool>();
		foreach (ItemData.Param param in GetItemData().list) {
			if (param.key.StartsWith(prefix)) {
				// The indexer overwrites duplicates instead of throwing; the result follows the
				// master order and is true only for keys in the saved list.
				dic[param.key] = has.Contains(param.key);
			}
		}
		return dic;
	}

	private static List<string> LoadList(string key){
		string joined = PlayerPrefs.GetString(key, string.Empty);
		// The empty check is needed because splitting an empty string gives one empty entry, which
		// would read as a held key; a saved "a,b" loads as two entries.
		return string.Empty == joined ? new List<string>() : new List<string>(joined.Split(','));
	}

	private static void AddToList(List<string> list, string key, string value){
		// Duplicates are skipped, and nothing is written when the value is already present.
		if (!list.Contains(value)) {
			list.Add(value);
			SaveList(key, list);
		}
	}

	private static void SaveList(string key, List<string> list){
		// Joins with commas to match the split in LoadList.
		SaveString(key, string.Join(",", list.ToArray()));
	}

	private static void SaveString(string key, string value){
		PlayerPrefs.SetString(key, value);
		// Save is called on every write, so progress is written straight away and not only when
		// the app quits.
		PlayerPrefs.Save();
	}

	private static void SaveInt(string key, int value){
		PlayerPrefs.SetInt(key, value);
		PlayerPrefs.Save();
	}
}
