/*
 * xUnit tests that drive the game through text commands such as tap, see, wait and send, then
 * check the shown message, the Output log, item and event data, and the state of colliders and
 * close-up buttons. Helper properties read UI objects by their scene path. The tests share the
 * static Data object: a test that turns a flag off turns it back on before its next step, so each
 * step tests one gate only.
 */
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class TouchTests : GameTest {
	const string Desk = "FullImgCanvas/PREFAB_EXAM_DESK/";

	/// <summary>
	/// Yields null when the message text object can't be found, so Assert.Null(Message) checks that
	/// the message is gone rather than that its text is empty.
	/// </summary>
	static string Message {
		get {
			GameObject go = Find("Canvas/Message/Text");
			return go ? go.GetComponent<Text>().text : null;
		}
	}

	/// <summary>
	/// The object's BoxCollider being enabled is what these tests treat as the object being
	/// tappable in the room.
	/// </summary>
	static bool Touchable(string name) { return Find("View/" + name).GetComponent<BoxCollider>().enabled; }

	static Button Button(string name) { return Find(Desk + name).GetComponent<Button>(); }

	[Fact]
	public void TappingARoomObjectStartsItsEvent() {
		Enter("SCENE_LOBBY");
		Run("tap View/EVENT_LOBBY_DESK");
		// The message appears at once, but the key is only added after the 3.1 second wait.
		Assert.Equal("受付の机に何か置いてある。", Message);
		Run("wait 3.1");
		Assert.True(Data.GetItem("item_staffroom_key"));
	}

	[Fact]
	public void TapsStopAtTheirGates() {
		// an item as not_flg: a row put before the shipped one
		Resources.Load<EventNameData>("Xml/Data/EventNameData").list.Insert(0,
			new EventNameData.Param { event_key = "EVENT_HOSPITAL_BED", scene = "SCENE_HOSPITAL_ROOM", not_flg = "item_charm" });
		Enter("SCENE_LOBBY");
		Image fullImage = Find("FullImgCanvas/Image").GetComponent<Image>();
		// Each of the three taps below is blocked by one gate: CanPushUIFlg off, then CanTouchFlg
		// off, then the full image shown. The DoesNotContain check that follows covers them
		// together.
		Data.CanPushUIFlg = false;
		Run("tap View/EVENT_LOBBY_DESK");
		Data.CanPushUIFlg = true;
		Data.CanTouchFlg = false;
		Run("tap View/EVENT_LOBBY_DESK");
		Data.CanTouchFlg = true;
		fullImage.enabled = true;
		Run("tap View/EVENT_LOBBY_DESK");
		fullImage.enabled = false;
		// another room's object, and the staff door before the key
		Run("tap View/EVENT_WC_MIRROR", "tap View/EVENT_LOBBY_STAFF_DOOR");
		Assert.DoesNotContain("TouchEvent:", Output);
		// the exit opens on the third tap; earlier ones vibrate when vibration is on
		Data.IsVIBRATE = false;
		Run("tap View/EVENT_LOBBY_EXIT");
		Assert.DoesNotContain("Handheld.Vibrate", Output);
		Data.IsVIBRATE = true;
		// With vibration on, a tap before the third vibrates and still starts no EVENT_LOBBY_EXIT.
		Run("tap View/EVENT_LOBBY_EXIT");
		Assert.Contains("Handheld.Vibrate", Output);
		Assert.DoesNotContain("EVENT:EVENT_LOBBY_EXIT", Output);
		Run("tap View/EVENT_LOBBY_EXIT");
		Assert.Equal("重い扉がようやく開いた。", Message);
		// not_flg: an item held, a flag set
		Data.SetItemGet("item_charm");
		Enter("SCENE_HOSPITAL_ROOM");
		Data.SetEventFlg("FLG_OPE_ROOM_OPEN");
		// Both taps are logged as TouchEvent, but because of their not_flg gates neither starts an
		// EVENT, and no message shows.
		Run("tap View/EVENT_HOSPITAL_BED", "tap View/EVENT_HOSPITAL_NURSE_CALL");
		Assert.Contains("TouchEvent:EVENT_HOSPITAL_BED", Output);
		Assert.Contains("TouchEvent:EVENT_HOSPITAL_NURSE_CALL", Output);
		Assert.DoesNotContain("EVENT:EVENT_HOSPITAL", Output);
		Assert.Null(Message);
	}

	[Fact]
	public void CollidersFollowTheSceneAndFlags() {
		Enter("SCENE_LOBBY");
		Assert.True(Touchable("EVENT_LOBBY_DESK"));
		Assert.False(Touchable("EVENT_LOBBY_STAFF_DOOR"));
		Assert.False(Touchable("EVENT_STAFF_ROOM_DOOR"));
		// SET_FLG of the key switches not_flg and start_flg at once
		Run("tap View/EVENT_LOBBY_DESK", "wait 6.5");
		Assert.False(Touchable("EVENT_LOBBY_DESK"));
		Assert.True(Touchable("EVENT_LOBBY_STAFF_DOOR"));
		// The full image is closed with its back button first, because a tap is ignored while that
		// image shows.
		Run("send Manager PushFullImageBackBtn", "tap View/EVENT_LOBBY_STAFF_DOOR", "wait 0.1");
		Assert.True(Touchable("EVENT_STAFF_ROOM_DOOR"));
		Assert.False(Touchable("EVENT_STAFF_ROOM_MAP"));
		// the key opens the door: CHANGE_SCENE switches the staff room's objects on
		Data.SetItem = "item_staffroom_key";
		Run("tap View/EVENT_STAFF_ROOM_DOOR", "wait 3.1");
		Assert.Equal("SCENE_STAFF_ROOM", Data.SceneString);
		Assert.True(Touchable("EVENT_STAFF_ROOM_MAP"));
		Assert.False(Touchable("EVENT_STAFF_ROOM_DOOR"));
		// On re-entry the collider states come from the flags, so they match those set earlier.
		Enter("SCENE_LOBBY");
		Assert.False(Touchable("EVENT_LOBBY_DESK"));
		Assert.True(Touchable("EVENT_LOBBY_STAFF_DOOR"));
	}

	[Fact]
	public void CloseUpButtonsStartTheirEventsOneAtATime() {
		Enter("SCENE_EXAMINATION_ROOM");
		Run("tap View/EVENT_EXAM_DESK");
		Image image = Find("FullImgCanvas/Image").GetComponent<Image>();
		Assert.Equal("exam_desk", image.sprite.name);
		Assert.True(Find("FullImgCanvas/BackBtn"));
		// canTouchSec 3
		Assert.True(Button("EVENT_EXAM_LIGHT").enabled);
		// After 3 seconds the light button is off.
		Run("wait 3");
		Assert.False(Button("EVENT_EXAM_LIGHT").enabled);
		Run("send " + Desk + "EVENT_EXAM_DRAWER TouchEventInEventScene");
		Assert.False(Button("EVENT_EXAM_DRAWER").enabled);
		Assert.False(Find(Desk + "EVENT_EXAM_DRAWER").GetComponent<Image>().enabled);
		Assert.Equal("exam_desk_open", image.sprite.name);
		// while it runs, neither another button nor the header replaces it
		Run("send " + Desk + "TEXT_EXAM_CHART TouchEventCanMulti", "send " + Desk + "EVENT_EXAM_XRAY TouchEventInEventSceneAtTouchOK", "send Canvas OnItem");
		Assert.Equal("引き出しに筆が入っていた。", Message);
		Assert.False(Find("Canvas/ItemPop"));
		Assert.False(Find("FullImgCanvas/BackBtn"));
		Run("wait 3.1");
		// SET_FLG reaches the close-up: the drawer's not_flg is set
		Assert.True(Data.GetItem("item_brush"));
		Assert.True(Data.IsAchievement("6"));
		Assert.False(Button("EVENT_EXAM_DRAWER").interactable);
		Assert.True(Find("FullImgCanvas/BackBtn"));
		// A button that destroys itself removes its object and shows its own message.
		Run("send " + Desk + "EVENT_EXAM_XRAY TouchEventAndDestoryInEventScene");
		Assert.False(Find(Desk + "EVENT_EXAM_XRAY"));
		Assert.Equal("レントゲン写真が床に落ちた。", Message);
		// the desk opens on its open drawer from now on
		Run("wait 3.1", "send Manager PushFullImageBackBtn", "tap View/EVENT_EXAM_DESK");
		Assert.Equal("exam_desk_open", image.sprite.name);
		Assert.True(Find("FullImgCanvas/BackBtn"));
	}

	[Fact]
	public void TextObjectsShowTheirText() {
		Enter("SCENE_LOBBY");
		// The poster text is shown at 1.5 seconds and gone by 3.1 seconds in all.
		Run("tap View/TEXT_LOBBY_POSTER", "wait 1.5");
		Assert.Equal("「面会時間は午後八時まで」と書かれている。", Message);
		Run("wait 1.6");
		Assert.Null(Message);
		// "not" keeps it up until a press closes it while the UI is free
		Enter("SCENE_EXAMINATION_ROOM");
		Run("tap View/EVENT_EXAM_DESK", "send " + Desk + "TEXT_EXAM_CHART TouchEventCanMulti", "wait 4");
		Data.CanPushUIFlg = false;
		// While CanPushUIFlg is false, the close request is ignored and the chart text stays.
		Run("send Canvas/Message NotActiveMessage");
		Assert.Equal("カルテには知らない名前が並んでいる。", Message);
		Data.CanPushUIFlg = true;
		Run("send Canvas/Message NotActiveMessage");
		Assert.Null(Message);
		// An unknown text key is logged as an error and shows no message.
		Find("Manager").GetComponent<EventController>().SetEvent("TEXT_NONE");
		Assert.Contains("[error] あれーテキストキーないよー:TEXT_NONE", Output);
		Assert.Null(Message);
		Clear();
	}

	[Fact]
	public void MagatamaIsGivenOnce() {
		Enter("SCENE_LOBBY");
		Assert.Equal("5", Find("Canvas/Header/Magatama/Text").GetComponent<Text>().text);
		// Two taps raise the count by only one, from 5 to 6.
		Run("tap View/MAGATAMA_LOBBY", "tap View/MAGATAMA_LOBBY");
		Assert.Equal("6", Find("Canvas/Header/Magatama/Text").GetComponent<Text>().text);
		Assert.True(Find("GET_MAGATAMA_3D(Clone)"));
		Enter("SCENE_LOBBY");
		Assert.False(Touchable("MAGATAMA_LOBBY"));
		// as a button in a close-up
		Enter("SCENE_EXAMINATION_ROOM");
		Run("tap View/EVENT_EXAM_DESK", "send " + Desk + "MAGATAMA_EXAM TouchMagatama", "send " + Desk + "MAGATAMA_EXAM TouchMagatama");
		Assert.Equal("7", Find("Canvas/Header/Magatama/Text").GetComponent<Text>().text);
		Assert.True(Find(Desk + "MAGATAMA_EXAM/GET_MAGATAMA(Clone)"));
		Assert.True(Find("FullImgCanvas/BackBtn"));
		Enter("SCENE_EXAMINATION_ROOM");
		Run("tap View/EVENT_EXAM_DESK", "send " + Desk + "MAGATAMA_EXAM TouchMagatama");
		Assert.False(Button("MAGATAMA_EXAM").interactable);
		Assert.Equal("7", Find("Canvas/Header/Magatama/Text").GetComponent<Text>().text);
		// The one-shot sound line appears exactly twice, once for each magatama gained, and not
		// for the repeated touches.
		Assert.Equal(2, Regex.Matches(Output, "Sound: one-shot 150 \\(volume 0.3\\)").Count);
	}

	[Fact]
	public void TheGhostAppearsOnceAfterTheBed() {
		Enter("SCENE_OPE_ROOM");
		// Before the bed event, looking at the ghost changes nothing: the lamp stays and no
		// message shows.
		Run("see View/EVENT_OPE_ROOM_GHOST");
		Assert.True(Find("View/Lamp"));
		Assert.Null(Message);
		// At 5 seconds BLACK_IN exists and the flag is still unset. It is set only after a further
		// 2.6 seconds.
		Run("tap View/EVENT_OPE_ROOM_BED", "wait 5");
		Assert.True(Find("BLACK_IN"));
		Assert.False(Find("BLACK"));
		Assert.False(Data.GetEventFlg("FLG_OPE_ROOM_BED_GHOST"));
		Run("wait 2.6");
		Assert.True(Data.GetEventFlg("FLG_OPE_ROOM_BED_GHOST"));
		// it closes the item list that was open
		Run("send Canvas OnItem", "see View/EVENT_OPE_ROOM_GHOST");
		Assert.False(Find("Canvas/ItemPop"));
		Assert.Equal("……！", Message);
		Assert.False(Find("View/Lamp"));
		Assert.False(Find("View/EVENT_OPE_ROOM_GHOST"));
		Run("wait 3.1");
		Assert.True(Data.GetEventFlg("FLG_OPE_ROOM_BED_GHOST_END"));
		Assert.True(Data.IsAchievement("5"));
		// it turned the view round, and the end keeps the turn
		Assert.Equal(180, Find("CameraObject").transform.eulerAngles.y, 2);
		// With the end flag set, a later visit no longer triggers the ghost.
		Enter("SCENE_OPE_ROOM");
		Run("see View/EVENT_OPE_ROOM_GHOST");
		Assert.True(Find("View/Lamp"));
		Assert.Null(Message);
	}
}
