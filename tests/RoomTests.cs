using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class RoomTests : GameTest {

	// Adds an event to the EventData asset the game reads; a step is "CONTENT|content|other".
	static void Event(string key, params string[] steps) {
		List<EventData.Param> list = Resources.Load<EventData>("Xml/Data/EventData").list;
		for (int i = 0; i < steps.Length; i++) {
			string[] s = (steps[i] + "||").Split('|');
			list.Add(new EventData.Param { no = i + 1, event_key = key, event_content = s[0], content = s[1], other = s[2] });
		}
	}

	void Play(string key) {
		Find("Manager").GetComponent<EventController>().SetEvent(key);
		Run("send Manager StartEvent");
	}

	static string Text(string path) {
		GameObject go = Find(path);
		return go ? go.GetComponent<Text>().text : null;
	}

	static string Message { get { return Text("Canvas/Message/Text"); } }

	[Fact]
	public void EnteringARoomSetsItUp() {
		Enter("SCENE_WC");
		Assert.Equal("御手洗", Text("Canvas/RoomName(Clone)/Text"));
		Assert.Contains("Analytics: screen WC", Output);
		Assert.Contains("Sound: play 132 (volume 0.6, loop)", Output);
		Assert.True(Find("FullImgCanvas/FLASH_LIGHT"));
		Assert.True(Find("TAP_OBJECT(Clone)"));
		Assert.False(Find("Canvas/Header/MapBtn"));
		Assert.True(Data.CanTouchFlg && Data.CanPushUIFlg);
	}

	[Fact]
	public void EntryDependsOnThePlace() {
		Data.SetEventFlg("FLG_STAFF_ROOM_MAP");
		Enter("SCENE_STAFF_ROOM_DOOR");
		Assert.False(Find("FullImgCanvas/FLASH_LIGHT"));
		Assert.True(Find("Canvas/Header/MapBtn"));
		// no ambient track: the one playing stops
		Enter("SCENE_EXAMINATION_ROOM");
		Assert.Contains("Sound: stop 131", Output);
		Enter("SCENE_MORTUARY_DOOR");
		Assert.False(Find("TAP_OBJECT(Clone)"));
		Assert.Equal("霊安室の扉は固く閉ざされている。", Message);
		Clear();
		Enter("SCENE_ED_BAD");
		Assert.False(Find("Canvas/Header"));
		Assert.DoesNotContain("Analytics: screen", Output);
		Assert.False(Data.CanTouchFlg || Data.CanPushUIFlg);
		Enter("SCENE_LOBBY");
		Assert.False(Find("Canvas/Tutrial1(Clone)"));
		Run("wait 1");
		Assert.True(Find("Canvas/Tutrial1(Clone)"));
		Data.SetEventFlg("FLG_GET_STAFFROOM_KEY");
		Enter("SCENE_LOBBY");
		Run("wait 1");
		Assert.False(Find("Canvas/Tutrial1(Clone)"));
	}

	[Fact]
	public void MessagesCountDownAndSoundsPlay() {
		Event("T", "DISPLAY_ITEM|archive_diary_1", "MESSAGE|one", "DELAY|1", "PLAY_SE|31", "PLAY_SE|32|0", "PLAY_SE_REPEAT|137", "STOP_SE",
			"PLAY_SE_ENVIROMENT|136|0.8", "STOP_SE_ENVIROMENT", "MESSAGE|two|not");
		Enter("SCENE_LOBBY");
		Play("T");
		Run("wait 2.9");
		Assert.Equal("one", Message);
		Assert.Equal("archive_diary_1", Find("Canvas/Item/Image").GetComponent<Image>().sprite.name);
		// the item closes after 3 s; the ended countdown starts the delay
		Run("wait 0.2");
		Assert.False(Find("Canvas/Item"));
		Assert.DoesNotContain("one-shot 31", Output);
		Run("wait 1");
		Assert.Contains("Sound: one-shot 31 (volume 1)", Output);
		Assert.Contains("Sound: one-shot 32 (volume 0.5)", Output);
		Assert.Contains("Sound: play 137 (volume 1, loop)", Output);
		Assert.Contains("Sound: stop 137", Output);
		Assert.Contains("Sound: play 136 (volume 0.8, loop)", Output);
		Assert.Contains("Sound: stop 136", Output);
		Run("wait 5");
		Assert.Equal("two", Message);
		// past the last step
		Run("send Manager SetEventNo");
		Assert.Contains("[error] あれーイベントキーないよー:11 event_key:T", Output);
		Clear();
	}

	[Fact]
	public void FullImageAndItsChecks() {
		Event("T", "FULL_IMAGE|lobby_desk|Lobby", "CHECK_FULL_IMAGE|lobby_desk|4", "CHECK_FULL_IMAGE|exam_desk|5", "MESSAGE|no|not",
			"SET_SPRITE|FullImgCanvas/Image|ExaminationRoom,exam_desk", "CHECK_FULL_IMAGE|exam_desk|4", "NOT_FULL_IMAGE", "CHECK_FULL_IMAGE||10",
			"MESSAGE|no|not", "FULL_IMAGE|lobby_desk|Lobby", "CREATE_PREFAB|PREFAB_BLACK|0");
		Event("T_BACK", "DELETE_PREFAB|PREFAB_BLACK", "EVENT_END_AND_BACKBTN");
		Enter("SCENE_LOBBY");
		Play("T");
		Image image = Find("FullImgCanvas/Image").GetComponent<Image>();
		Assert.Null(Message);
		Assert.True(image.enabled);
		Assert.Equal("lobby_desk", image.sprite.name);
		Assert.Equal("PREFAB_BLACK", Find("FullImgCanvas").transform.GetChild(0).name);
		Play("T_BACK");
		Assert.False(Find("FullImgCanvas/PREFAB_BLACK"));
		Assert.True(Find("FullImgCanvas/BackBtn"));
		Run("send Manager PushFullImageBackBtn");
		Assert.False(image.enabled);
		Assert.False(Find("FullImgCanvas/BackBtn"));
		// a flat room is its image: no back button, and back keeps it
		Enter("SCENE_MORTUARY_DOOR");
		Play("T_BACK");
		Assert.False(Find("FullImgCanvas/BackBtn"));
		Run("send Manager PushFullImageBackBtn");
		Assert.True(Find("FullImgCanvas/Image").GetComponent<Image>().enabled);
	}

	[Fact]
	public void ItemsAndFlagsJump() {
		Event("T", "GET_ITEM|item_brush", "DISPLAY_ITEM|item_amulet|not", "CHECK_FLG|item_brush|5", "MESSAGE|no|not", "CHECK_NOT_FLG|FLG_T|4",
			"SET_FLG|FLG_T", "CHECK_NOT_FLG|FLG_T|9", "MESSAGE|no|not", "CHECK_USE_ITEM|item_brush|T_USE", "MESSAGE|no|not",
			"CHECK_FLG|item_brush|4", "MESSAGE|end|not");
		Event("T_USE", "DELETE_ITEM|item_brush", "JUMP_EVENT|T|11");
		Event("T_RND", "RANDUM_EVENT||3", "MESSAGE|stay|not", "MESSAGE|jump|not");
		Data.SetItem = "item_brush";
		Enter("SCENE_LOBBY");
		Assert.True(Find("Canvas/Header/ItemBtn/Icon").GetComponent<Image>().enabled);
		Play("T");
		Assert.Equal("end", Message);
		Assert.Contains("Sound: one-shot 113", Output);
		Assert.Equal("item_amulet", Find("Canvas/Item/Image").GetComponent<Image>().sprite.name);
		Assert.True(Data.GetEventFlg("FLG_T"));
		Assert.False(Data.GetItem("item_brush"));
		Assert.Equal("", Data.SetItem);
		Assert.False(Find("Canvas/Header/ItemBtn/Icon").GetComponent<Image>().enabled);
		int jumps = 0;
		for (int i = 0; i < 50; i++) {
			Play("T_RND");
			jumps += Message == "jump" ? 1 : 0;
		}
		Assert.InRange(jumps, 2, 25);
	}

	[Fact]
	public void CameraMovesAndShakeAdvancesOnce() {
		Event("T", "VIEW_CHANGE|staff_room", "CAMERA_ROTATE_Y|90", "CAMERA_ZOOM|40", "CAMERA_SHAKE|0.5", "MESSAGE|after shake", "MESSAGE|next|not");
		Event("T_ANIM", "CAMERA_ZOOM|80", "BLACK_OUT", "BLACK_IN", "VIBRATE|1", "CAMERA_ROTATE_ANIM_Y|180", "DELAY|1.5",
			"CAMERA_ROTATE_ANIM_X|30", "DELAY|1.5", "END_EVENT|camera");
		Enter("SCENE_LOBBY");
		Play("T");
		Transform cameraObject = Find("CameraObject").transform;
		Camera camera = Find("CameraObject/Main Camera").GetComponent<Camera>();
		Assert.Equal("staff_room", Find("View/Sphere").GetComponent<MeshRenderer>().material.mainTexture.name);
		Assert.Equal(90, cameraObject.eulerAngles.y, 2);
		Assert.Contains("Handheld.Vibrate", Output);
		Run("wait 1");
		Assert.Equal(40, camera.fieldOfView);
		Assert.Equal(Vector3.zero, camera.transform.localPosition);
		Assert.Equal("after shake", Message);
		Run("wait 2.2");
		Assert.Equal("next", Message);
		Clear();
		Data.IsVIBRATE = false;
		Play("T_ANIM");
		Assert.Contains("ズームじゃない:", Output);
		Assert.True(Find("BLACK") && Find("BLACK_IN"));
		Run("wait 4");
		Assert.DoesNotContain("Handheld.Vibrate", Output);
		Assert.Equal(30, cameraObject.eulerAngles.x, 2);
		Assert.Equal(180, cameraObject.eulerAngles.y, 2);
		Assert.Equal(40, camera.fieldOfView);
		// an end without "camera" puts the room's view back, keeping the turn
		Run("send Manager PushFullImageBackBtn");
		Assert.Equal(60, camera.fieldOfView);
		Assert.Equal(0, cameraObject.eulerAngles.x, 2);
		Assert.Equal(180, cameraObject.eulerAngles.y, 2);
	}

	[Fact]
	public void SceneChangesAndEndOptions() {
		Event("T_KEEP", "UI_BUTTON_FALSE", "SET_FLG|FLG_STAFF_ROOM_MAP", "UPDATE_UI|map", "IMPOSSIBLE_MAP", "END_EVENT|prefab,image,touch,uitouch,map");
		Event("T_MOVE", "UI_BUTTON_TRUE", "CHANGE_SCENE|SCENE_WC", "UI_BUTTON_FALSE", "EVENT_END_AND_BACKBTN|touch,map");
		Event("T_LOAD", "UI_BUTTON_TRUE", "EVENT_END_AND_BACKBTN|next", "LOAD_SCENE|SCENE_HOSPITAL_ROOM");
		Enter("SCENE_EXAMINATION_ROOM");
		Run("tap View/EVENT_EXAM_DESK");
		Play("T_KEEP");
		Button map = Find("Canvas/Header/MapBtn").GetComponent<Button>();
		Assert.True(Find("FullImgCanvas/PREFAB_EXAM_DESK"));
		Assert.True(Find("FullImgCanvas/Image").GetComponent<Image>().enabled);
		Assert.False(map.interactable);
		Assert.False(Data.CanTouchFlg || Data.CanPushUIFlg);
		Run("send Manager PushFullImageBackBtn");
		Assert.False(Find("FullImgCanvas/PREFAB_EXAM_DESK"));
		Assert.False(Find("FullImgCanvas/Image").GetComponent<Image>().enabled);
		Assert.True(map.interactable);
		Assert.True(Data.CanTouchFlg && Data.CanPushUIFlg);
		Play("T_MOVE");
		Assert.Equal("SCENE_WC", Data.SceneString);
		Assert.False(map.interactable);
		Assert.False(Data.CanPushUIFlg);
		Assert.True(Data.CanTouchFlg);
		Play("T_LOAD");
		Run("wait 0.1");
		Assert.Equal("病室", Text("Canvas/RoomName(Clone)/Text"));
		Assert.Equal("SCENE_HOSPITAL_ROOM", Data.SceneString);
	}

	[Fact]
	public void AchievementsArchivesAndMagatama() {
		Event("T", "GET_ARCHIVE|archive_diary_1", "GET_ACHIEVEMENT|3", "SUBMIT_ACHIEVEMENT|3", "REDUCE_MAGATAMA|2", "SPECIAL_EVENT", "MESSAGE|end|not");
		Event("T_ALL", "GET_ARCHIVE|archive_diary_6", "SUBMIT_ACHIEVEMENT|19", "END_EVENT");
		for (int i = 2; i < 6; i++) {
			Data.SetArchiveGet("archive_diary_" + i);
		}
		Enter("SCENE_LOBBY");
		Play("T");
		Assert.Equal("end", Message);
		Assert.True(Data.IsAchievement("3"));
		Assert.True(Data.GetArchive("archive_diary_1"));
		Assert.Contains("Sound: one-shot 25 (volume 1)", Output);
		Assert.Contains("Analytics: event GameCenterAchievement/Unlocked/No:3/1", Output);
		Assert.DoesNotContain("Play Games", Output);
		Assert.DoesNotContain("No:12", Output);
		Assert.Equal("3", Text("Canvas/Header/Magatama/Text"));
		// signed in, the unlock goes to Play Games too; the last page completes the diary and the archive
		SA_Singleton<GooglePlayConnection>.Instance.Connect();
		Play("T_ALL");
		Assert.Contains("Analytics: event GameCenterAchievement/Unlocked/No:12/1", Output);
		Assert.Contains("Play Games: achievement unlocked achievement_12", Output);
		Assert.Contains("Play Games: achievement unlocked achievement_14", Output);
		Assert.Contains("Play Games: achievement unlocked achievement_19", Output);
	}
}
