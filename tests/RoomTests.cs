/*
 * Checks room entry, the generic event steps, camera steps and some scripted room events against
 * the running game. Event appends numbered steps under one key to the main EventData asset, and
 * Play sets that key on the Manager's EventController and starts it, so a test runs its own
 * sequence. Text yields null for a missing object, so a message that is not shown compares as
 * null. Several tests call Enter more than once to pass through rooms.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class RoomTests : GameTest {

	// Adds an event to the EventData asset the game reads; a step is "CONTENT|content|other".
	static void Event(string key, params string[] steps) {
		List<EventData.Param> list = Resources.Load<EventData>("Xml/Data/EventData").list;
		for (int i = 0; i < steps.Length; i++) {
			// Appending "||" ensures at least three parts: "MESSAGE|one" gives content "one" and
			// an empty other, and a bare "STOP_SE" gives both empty.
			string[] s = (steps[i] + "||").Split('|');
			// Step numbers start at 1 in the order given.
			list.Add(new EventData.Param { no = i + 1, event_key = key, event_content = s[0], content = s[1], other = s[2] });
		}
	}

	void Play(string key) {
		Find("Manager").GetComponent<EventController>().SetEvent(key);
		Run("send Manager StartEvent");
	}

	static string Text(string path) {
		GameObject go = Find(path);
		// Unity's bool test on a GameObject is false for null or destroyed objects.
		return go ? go.GetComponent<Text>().text : null;
	}

	static string Message { get { return Text("Canvas/Message/Text"); } }

	[Fact]
	public void EnteringARoomSetsItUp() {
		// The WC shows its name, logs its screen, loops 132 at 0.6, sets up the flash light and
		// tap object and hands input over. It shows no map button because the map flag is not set.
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
		// The staff room door has no flash light and shows the map button once the map flag is
		// set.
		Enter("SCENE_STAFF_ROOM_DOOR");
		Assert.False(Find("FullImgCanvas/FLASH_LIGHT"));
		Assert.True(Find("Canvas/Header/MapBtn"));
		// no ambient track: the one playing stops
		Enter("SCENE_EXAMINATION_ROOM");
		Assert.Contains("Sound: stop 131", Output);
		// The closed mortuary door gives no tap object and shows its message at entry.
		Enter("SCENE_MORTUARY_DOOR");
		Assert.False(Find("TAP_OBJECT(Clone)"));
		Assert.Equal("霊安室の扉は固く閉ざされている。", Message);
		Clear();
		// An ending scene has no header, logs no screen and keeps input off.
		Enter("SCENE_ED_BAD");
		Assert.False(Find("Canvas/Header"));
		Assert.DoesNotContain("Analytics: screen", Output);
		Assert.False(Data.CanTouchFlg || Data.CanPushUIFlg);
		// The lobby's first tutorial appears only after a second, and not at all once the
		// staff-room key flag is set.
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
		// The item and "one" stay up for 3 s: at 2.9 s both show, while at 3.1 s the item is gone
		// and the 1 s DELAY has only begun, so 31 needs one second more.
		Run("wait 2.9");
		Assert.Equal("one", Message);
		Assert.Equal("archive_diary_1", Find("Canvas/Item/Image").GetComponent<Image>().sprite.name);
		// the item closes after 3 s; the ended countdown starts the delay
		Run("wait 0.2");
		Assert.False(Find("Canvas/Item"));
		Assert.DoesNotContain("one-shot 31", Output);
		Run("wait 1");
		Assert.Contains("Sound: one-shot 31 (volume 1)", Output);
		// PLAY_SE with other "0" is logged at volume 0.5, while the bare one is logged at 1.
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
	public void TheMirrorFlashesAFaceAndTheLightSometimesScares() {
		Enter("SCENE_WC");
		// The face shows on FullImgCanvas for less than 0.6 s, and the mirror's message follows.
		Run("tap View/EVENT_WC_MIRROR");
		Image image = Find("FullImgCanvas/Image").GetComponent<Image>();
		Assert.Equal("wc_mirror", image.sprite.name);
		Assert.True(image.enabled);
		Run("wait 0.6");
		Assert.False(image.enabled);
		Assert.Equal("鏡の奥で何かが動いた気がする…", Message);
		Enter("SCENE_EXAMINATION_ROOM");
		Run("tap View/EVENT_EXAM_DESK");
		int scares = 0;
		// The light's scare is random: of 50 plays, between 2 and 25 must show the figure's
		// message, a range that allows for the draw.
		for (int i = 0; i < 50; i++) {
			Play("EVENT_EXAM_LIGHT");
			scares += Message == "光の中に誰かが立っていた…" ? 1 : 0;
		}
		Assert.InRange(scares, 2, 25);
	}

	[Fact]
	public void CameraMovesAndShakeAdvancesOnce() {
		// The steps swap the sphere texture, turn the camera to 90, zoom to field of view 40 and
		// shake for 0.5 s, then show two messages.
		Event("T", "VIEW_CHANGE|staff_room", "CAMERA_ROTATE_Y|90", "CAMERA_ZOOM|40", "CAMERA_SHAKE|0.5", "MESSAGE|after shake", "MESSAGE|next|not");
		Enter("SCENE_LOBBY");
		Play("T");
		Transform cameraObject = Find("CameraObject").transform;
		Camera camera = Find("CameraObject/Main Camera").GetComponent<Camera>();
		Assert.Equal("staff_room", Find("View/Sphere").GetComponent<MeshRenderer>().material.mainTexture.name);
		Assert.Equal(90, cameraObject.eulerAngles.y, 2);
		Assert.Contains("Handheld.Vibrate", Output);
		Run("wait 1");
		Assert.Equal(40, camera.fieldOfView);
		// After the shake the camera is back at its local origin. "next" comes 2.2 s after "after
		// shake", so the shake moved on only one step.
		Assert.Equal(Vector3.zero, camera.transform.localPosition);
		Assert.Equal("after shake", Message);
		Run("wait 2.2");
		Assert.Equal("next", Message);
		// the bed tilts the view down until its end levels it, the nurse call holds the map and vibrates when that is on
		Data.IsVIBRATE = false;
		Enter("SCENE_HOSPITAL_ROOM");
		cameraObject = Find("CameraObject").transform;
		Run("tap View/EVENT_HOSPITAL_BED", "wait 1.1");
		Assert.Equal(30, cameraObject.eulerAngles.x, 2);
		Run("wait 7");
		Assert.Equal(0, cameraObject.eulerAngles.x, 2);
		Clear();
		// The button is held before the tap so it can be read while the nurse call runs: with
		// IsVIBRATE false nothing vibrates, and after 6.2 s the map is back and achievement 8 is
		// set.
		Button map = Find("Canvas").transform.FindChild("Header/MapBtn").GetComponent<Button>();
		Run("tap View/EVENT_HOSPITAL_NURSE_CALL");
		Assert.False(map.interactable);
		Assert.DoesNotContain("Handheld.Vibrate", Output);
		Run("wait 6.2");
		Assert.True(map.interactable);
		Assert.True(Data.IsAchievement("8"));
	}

	[Fact]
	public void TheAltarTakesMagatamaOnceAndCompletesTheDiary() {
		// Diary pages 1 to 5 are owned, so the offering completes the diary with page 6.
		for (int i = 1; i < 6; i++) {
			Data.SetArchiveGet("archive_diary_" + i);
		}
		Enter("SCENE_MORTUARY_DOOR");
		// Entering the mortuary door holds the UI for about six seconds, after which achievement
		// 13 is set.
		Assert.False(Data.CanPushUIFlg);
		Run("wait 6.1");
		// the player may choose: the map, or the offering
		Assert.True(Data.CanPushUIFlg);
		Assert.True(Data.IsAchievement("13"));
		SA_Singleton<GooglePlayConnection>.Instance.Connect();
		Run("send FullImgCanvas/PREFAB_MORTUARY_ALTAR/EVENT_MORTUARY_OFFER TouchEventInEventScene");
		// The offering leaves 2 magatama, grants page 6 and achievements 12 and 14 at once, and
		// grants 11 after 3.1 s more.
		Assert.Equal("2", Text("Canvas/Header/Magatama/Text"));
		Assert.True(Data.GetArchive("archive_diary_6"));
		Assert.Contains("Play Games: achievement unlocked achievement_12", Output);
		Assert.Contains("Play Games: achievement unlocked achievement_14", Output);
		Run("wait 3.1");
		Assert.True(Data.IsAchievement("11"));
		Assert.Contains("Play Games: achievement unlocked achievement_11", Output);
		Assert.False(Find("FullImgCanvas/PREFAB_MORTUARY_ALTAR"));
		Assert.True(Find("FullImgCanvas/Image").GetComponent<Image>().enabled);
		Assert.True(Data.CanPushUIFlg);
		Clear();
		// A second visit shows no altar and logs no No:13, so the altar and that achievement come
		// only once.
		Enter("SCENE_MORTUARY_DOOR");
		Run("wait 3.1");
		Assert.False(Find("FullImgCanvas/PREFAB_MORTUARY_ALTAR"));
		Assert.DoesNotContain("No:13", Output);
		Assert.True(Data.CanPushUIFlg);
	}
}
