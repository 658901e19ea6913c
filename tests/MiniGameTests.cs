/*
 * Plays the mini game through commands and checks the scalpels, the scares, the timer, the map and
 * the event steps. StartMiniGame sets ClearCount to 1 and presses the title's mini-game button,
 * and a tutorial popup then stays up until ClosePopup starts the clock. Data's key and event place
 * lists map an event number to a taken or seen flag, and several tests clear and refill them to
 * fix which places hold a scalpel or a scare. Places reads numbers, places and keys from a loaded
 * asset, and Step appends rows to the mini-game EventData so a test can run its own event.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MiniGameTests : GameTest {

	/// <summary>
	/// Every read loads the same asset path, so rows added through Places are seen by later reads;
	/// the scalpel test relies on the game drawing from them too.
	/// </summary>
	static List<MiniGameEventPlaceData.Param> Places { get { return Resources.Load<MiniGameEventPlaceData>("Xml/Data/MiniGameEventPlaceData").list; } }
	static string EventKey(int no) { return Places.Find(p => p.eventNo == no).eventKey; }
	/// <summary>
	/// The clock label reads "00:01" one second after the tutorial closes and stays empty while the
	/// tutorial is up.
	/// </summary>
	static string Timer() { return Find("Canvas/Base/Text").GetComponent<Text>().text; }
	static Image EventImage() { return Find("EventCanvas/Image").GetComponent<Image>(); }

	void StartMiniGame() {
		Data.ClearCount = 1;
		Run("send TitleMain OnMiniGame", "wait 0.1");
	}

	/// <summary>
	/// Appends one step: no is its order within key, content its argument and other its options.
	/// </summary>
	void Step(string key, int no, string content, string arg = "", string other = "") {
		Resources.Load<EventData>("Xml/Data/MiniGameEventData").list.Add(new EventData.Param { no = no, event_key = key, event_content = content, content = arg, other = other });
	}

	[Fact]
	public void ARoundIsPlayedByTouchesToItsEndAndAgain() {
		StartMiniGame();
		Assert.True(Find("Canvas/PREFAB_TUTORIAL"));
		Assert.Contains("Sound: play 142", Output);
		// Closing the tutorial starts the clock, so one second later it reads 00:01.
		Run("send Canvas ClosePopup", "wait 1");
		Assert.Equal("00:01", Timer());
		// the flat Mortuary's coffin is one of the three, and no scare is on the way
		Data.GetKeyPlaceList().Clear();
		Data.GetEventPlaceList().Clear();
		// Puts the three scalpels at event numbers 1, 5 and 7, with no scare anywhere.
		foreach (int no in new[] { 1, 5, 7 }) {
			Data.SetKeyPlaceList(no);
		}
		// These are the sounds expected after each key in turn: the first plays 121, the second
		// starts 143 and the third stops it. taken indexes this array and counts the keys.
		string[] music = { "Sound: play 121", "Sound: play 143", "Sound: stop 143" };
		int taken = 0;
		foreach (int no in Data.GetKeyPlaceList().Keys.ToList()) {
			MiniGameEventPlaceData.Param place = Places.Find(p => p.eventNo == no);
			// The mini-game scene whose place matches gives the floor for the map button and the
			// touch prefab that holds the key's object.
			SceneData.Param scene = Data.GetMiniGameSceneDic().Values.First(s => s.place == place.eventPlace);
			Run("send Canvas OnMap", "send Canvas/MapPop(Clone)/MAP_" + scene.floor + " PushFloorButton " + place.eventPlace, "wait 0.1");
			// This is the path of the place's key object, such as /TOUCH_LOBBY(Clone)/ followed by
			// the event key, under View or under EventCanvas.
			string touch = "/" + scene.touch_prefab + "(Clone)/" + place.eventKey;
			Clear();
			// the coffin is a button, and its opening waits for the placeholder's animation
			Run((scene.camera_fov == 0 ? "send EventCanvas" + touch + " TouchEventInEventScene\nsend Manager AdvanceEvent" : "tap View" + touch).Split('\n'));
			// TouchKey is sent twice but one-shot 153 must appear once in the cleared output, so a
			// second touch on the same key does nothing.
			Run("send EventCanvas/PREFAB_KEY(Clone) TouchKey", "send EventCanvas/PREFAB_KEY(Clone) TouchKey");
			Assert.Single(Regex.Matches(Output, "one-shot 153"));
			Assert.Contains(music[taken++], Output);
			// Key1 to Key3 in the header light up in the order the keys are taken, since taken was
			// raised just above.
			Assert.True(Find("Canvas/Base/Key" + taken).GetComponent<Image>().enabled);
			Run("send Manager OnReturnBtnFromEventCanvas", "wait 0.3");
		}
		// After the third key the UI is locked and the end popup is not yet found, while the clock
		// already stands still through the 2 s wait.
		Assert.False(Data.CanPushUIFlg);
		Assert.False(Find("Canvas/MiniGameEnd"));
		string stopped = Timer();
		Run("wait 2");
		Assert.Equal(stopped, Timer());
		// Retry brings the tutorial back with three untaken scalpel places and PlayTime at 0.
		Run("send Canvas/MiniGameEnd/RetryBtn OnRetry", "wait 0.1");
		Assert.True(Find("Canvas/PREFAB_TUTORIAL"));
		Assert.Equal(3, Data.GetKeyPlaceList().Count);
		Assert.DoesNotContain(true, Data.GetKeyPlaceList().Values);
		Assert.Equal(0, Data.PlayTime);
	}

	[Fact]
	public void ScalpelsGoToThreeRoomsAndAtMostEightScaresToTheRest() {
		// Adds event numbers 8 to 20, each reusing the place of Places[no % 7] (no 8 takes index
		// 1), so there are more event numbers than scalpels and scares.
		for (int no = 8; no <= 20; no++) {
			Places.Add(new MiniGameEventPlaceData.Param { eventNo = no, eventPlace = Places[no % 7].eventPlace, eventKey = "MG_EXTRA_" + no });
		}
		StartMiniGame();
		Dictionary<int, bool> keys = Data.GetKeyPlaceList();
		Dictionary<int, bool> scares = Data.GetEventPlaceList();
		// Mapping each key's event number to its place shows the three scalpels lie in three
		// different places.
		Assert.Equal(3, keys.Keys.Select(no => Places.Find(p => p.eventNo == no).eventPlace).Distinct().Count());
		// There are exactly eight scares here, none on a scalpel's number, and nothing is taken or
		// seen yet.
		Assert.Equal(8, scares.Count);
		Assert.Empty(scares.Keys.Intersect(keys.Keys));
		Assert.DoesNotContain(true, keys.Values.Concat(scares.Values));
		// the first room: a 360 view with its touch prefab and ambience, the timer stopped under the tutorial
		Assert.False(EventImage().enabled);
		Assert.True(Find("View/TOUCH_LOBBY(Clone)"));
		Assert.Equal("lobby", Find("View/Sphere").GetComponent<MeshRenderer>().material.mainTexture.name);
		Assert.Contains("Sound: play 130 (volume 0.5, loop)", Output);
		// Notification 1 is replaced by one scheduled 604800 s (a week) ahead, and \r is stripped
		// so the two lines match on either line ending.
		Assert.Contains("Notification: cancelled 1\nNotification: scheduled 1 \"無影灯\" in 604800 s", Output.Replace("\r", ""));
		Run("wait 1");
		// The clock stays blank while the tutorial is open.
		Assert.Equal("", Timer());
	}

	[Fact]
	public void EventStepsRunInOrderAndEndAsTheirOptionsSay() {
		StartMiniGame();
		Step("MG_TEST", 1, "CREATE_PREFAB", "PREFAB_OPEN_COFFIN");
		Step("MG_TEST", 2, "CREATE_PREFAB", "PREFAB_KEY", "0");
		Step("MG_TEST", 3, "CREATE_PREFAB", "PREFAB_KEY", "Canvas/Base");
		Step("MG_TEST", 4, "CREATE_PREFAB", "PREFAB_TUTORIAL", "first");
		Step("MG_TEST", 5, "FULL_IMAGE", "mg_wc_mirror", "NoSuchAtlas");
		Step("MG_TEST", 6, "NO_SUCH_STEP");
		Step("MG_TEST", 7, "PLAY_SE", "70", "0");
		Step("MG_TEST", 8, "END_EVENT", "isNotEndPrefab,isNotEndEventCanvas,isNotTouch,isNotUI");
		Step("MG_TEST_END", 1, "END_EVENT", "isNext");
		Step("MG_TEST_END", 2, "PLAY_SE", "71");
		Step("MG_TEST_END", 3, "END_EVENT");
		// The tutorial is closed first; StartEvent runs step 1, and each AdvanceEvent below moves
		// on past one created prefab.
		Run("send Canvas ClosePopup", "wait 0.2", "send Manager SetEvent MG_TEST", "send Manager StartEvent");
		Assert.True(Find("EventCanvas/PREFAB_OPEN_COFFIN"));
		Run("send Manager AdvanceEvent");
		// Option "0" puts the key at child index 0 of EventCanvas, ahead of the coffin made before
		// it.
		Assert.Equal("PREFAB_KEY", Find("EventCanvas").transform.GetChild(0).name);
		Run("send Manager AdvanceEvent", "send Manager AdvanceEvent");
		Assert.True(Find("Canvas/Base/PREFAB_KEY"));
		// With option "first" the tutorial is not placed under a canvas but among the scene's root
		// objects.
		Assert.Contains(Engine.Roots, g => g.name == "PREFAB_TUTORIAL");
		// This one advance shows the full image despite the unknown atlas, passes the unknown
		// step, plays 70 and reaches END_EVENT. Its options keep the coffin and the image and
		// leave touch and UI off.
		Run("send Manager AdvanceEvent");
		Assert.Equal("mg_wc_mirror", EventImage().sprite.name);
		Assert.Contains("Sound: one-shot 70 (volume 1)", Output);
		Assert.True(Find("EventCanvas/PREFAB_OPEN_COFFIN"));
		Assert.True(EventImage().enabled);
		Assert.False(Data.CanTouchFlg || Data.CanPushUIFlg);
		// In MG_TEST_END, isNext lets the first end step go on to sound 71 and the final bare
		// END_EVENT, which removes the prefab and the image and gives input back.
		Run("send Manager SetEvent MG_TEST_END", "send Manager StartEvent");
		Assert.Contains("Sound: one-shot 71", Output);
		Assert.False(Find("EventCanvas/PREFAB_OPEN_COFFIN"));
		Assert.False(EventImage().enabled);
		Assert.True(Data.CanTouchFlg && Data.CanPushUIFlg);
	}

	[Fact]
	public void EndingAPlaceShowsItsScalpelOrItsScareOnceAndTheBackButtonEndsOrRunsItsEvent() {
		StartMiniGame();
		Run("send Canvas ClosePopup", "wait 0.2");
		// the Lobby desk holds a scalpel, the WC mirror a scare
		Data.GetKeyPlaceList().Clear();
		Data.GetEventPlaceList().Clear();
		Data.SetKeyPlaceList(1);
		Data.SetEventPlaceList(4);
		// With event 1 holding a scalpel, the desk shows its image, puts the key at (-120, 40, 0)
		// and shows a back button.
		Run("send Manager SetEvent MG_LOBBY_DESK", "send Manager StartEvent");
		Assert.Equal("mg_lobby_desk", EventImage().sprite.name);
		Assert.Equal(new Vector3(-120, 40, 0), Find("EventCanvas/PREFAB_KEY(Clone)").transform.localPosition);
		Assert.True(Find("EventCanvas/EventCanvasBackBtn"));
		// GetKey takes the scalpel, and the return then hides the back button and the image.
		Run("send Manager GetKey", "send Manager OnReturnBtnFromEventCanvas", "wait 0.3");
		Assert.False(Find("EventCanvas/EventCanvasBackBtn"));
		Assert.False(EventImage().enabled);
		// a taken scalpel is not put again
		int children = Find("EventCanvas").transform.childCount;
		// Running the desk again adds no child to EventCanvas, so the taken key is not created a
		// second time.
		Run("send Manager SetEvent MG_LOBBY_DESK", "send Manager StartEvent");
		Assert.Equal(children, Find("EventCanvas").transform.childCount);

		// the mirror's end step would go on; its scare holds input and runs to its own end
		Resources.Load<EventData>("Xml/Data/MiniGameEventData").list.Find(p => p.event_key == "MG_WC_MIRROR" && p.no == 3).content = "isDspBackBtn,isNext";
		Step("MG_WC_MIRROR", 4, "END_EVENT", "isDspBackBtn");
		Run("send Manager OnReturnBtnFromEventCanvas", "wait 0.3", "send Manager SetEvent MG_WC_MIRROR", "send Manager StartEvent");
		// Event 4 holds a scare, so the mirror starts MG_WC_MIRROR_HORROR, plays 60 at 0.8 and
		// marks entry 4 as seen.
		Assert.Contains("スタートイベント：MG_WC_MIRROR_HORROR", Output);
		Assert.Contains("Sound: one-shot 60 (volume 0.8)", Output);
		Assert.True(Data.GetEventPlaceList()[4]);
		Assert.False(Data.CanTouchFlg || Data.CanPushUIFlg);
		Run("wait 1.1");
		Assert.True(Find("EventCanvas/EventCanvasBackBtn"));
		Run("send Manager OnReturnBtnFromEventCanvas", "wait 0.3");
		Clear();
		// With entry 4 already true, the mirror runs without the scare, and the cleared output
		// holds no HORROR line.
		Run("send Manager SetEvent MG_WC_MIRROR", "send Manager StartEvent", "send Manager OnReturnBtnFromEventCanvas", "wait 0.3");
		Assert.DoesNotContain("HORROR", Output);

		// the coffin prefab waits for its animation to hand on
		Run("send Manager SetEvent MG_MORTUARY_COFFIN", "send Manager StartEvent", "send Manager AdvanceEvent");
		Assert.StartsWith("coffin_", EventImage().sprite.name);
		Assert.False(Find("EventCanvas/PREFAB_OPEN_COFFIN"));
		// The back button is bound to the close event: pressing it plays 51, restores the closed
		// coffin image, empties backBtnEvent and hides the button.
		Assert.Equal("MG_MORTUARY_COFFIN_CLOSE", Find("Manager").GetComponent<MiniGameManager>().backBtnEvent);
		Run("send Manager OnReturnBtnFromEventCanvas");
		Assert.Contains("Sound: one-shot 51", Output);
		Assert.Equal("mg_mortuary_coffin", EventImage().sprite.name);
		Assert.Equal("", Find("Manager").GetComponent<MiniGameManager>().backBtnEvent);
		Assert.False(Find("EventCanvas/EventCanvasBackBtn"));
	}

	[Fact]
	public void TheMapMovesToAnotherRoomWithTheClockRunningOn() {
		StartMiniGame();
		Run("send Canvas ClosePopup", "wait 0.5", "send Canvas OnMap");
		Assert.True(Find("Canvas/MapPop(Clone)/MAP_B1/Mortuary"));
		// OnMap toggles, so a second call closes the popup it opened.
		Run("send Canvas OnMap");
		Assert.False(Find("Canvas/MapPop(Clone)"));
		List<int> keys = Data.GetKeyPlaceList().Keys.ToList();
		float time = Data.PlayTime;
		Clear();
		// The move keeps the same scalpel numbers and the running clock, and shows no tutorial.
		Run("send Canvas OnMap", "send Canvas/MapPop(Clone)/MAP_B1 PushFloorButton Mortuary", "wait 0.1");
		Assert.Equal("MG_SCENE_MORTUARY", Data.MGameSceneString);
		Assert.True(time < Data.PlayTime);
		Assert.Equal(keys, Data.GetKeyPlaceList().Keys);
		Assert.False(Find("Canvas/PREFAB_TUTORIAL"));
		// a flat room: the EventCanvas image is the background
		Assert.False(Find("CameraObject"));
		Assert.Equal("mortuary", EventImage().sprite.name);
		Assert.True(Find("EventCanvas/TOUCH_MORTUARY(Clone)"));
		Assert.Contains("Sound: play 133", Output);
		Run("send Canvas OnMap", "send Canvas/MapPop(Clone)/MAP_F1 PushFloorButton ExaminationRoom", "wait 0.1");
		// The examination room turns the camera to a yaw of 90 within one decimal place, with its
		// touch prefab under View, and leaving the mortuary stops 133.
		Assert.Equal(90, Find("CameraObject").transform.eulerAngles.y, 1);
		Assert.True(Find("View/TOUCH_EXAMINATION_ROOM(Clone)"));
		Assert.Contains("Sound: stop 133", Output);
	}

	[Fact]
	public void ExitPausesTheClockAndYesReturnsToTheTitle() {
		StartMiniGame();
		// While the exit popup is open PlayTime stands still. No lets it run again, and Yes
		// returns to the title, swapping 142 for the title music 140.
		Run("send Canvas ClosePopup", "wait 0.5", "send Canvas OnExit");
		Assert.True(Find("Canvas/ExitPop(Clone)"));
		float time = Data.PlayTime;
		Run("wait 1");
		Assert.Equal(time, Data.PlayTime);
		Run("send Canvas/ExitPop(Clone) OnNo", "wait 0.2");
		Assert.False(Find("Canvas/ExitPop(Clone)"));
		Assert.True(time < Data.PlayTime);
		Clear();
		Run("send Canvas OnExit", "send Canvas/ExitPop(Clone) OnYes", "wait 0.1");
		Assert.True(Find("TitleMain/MiniGameBtn"));
		Assert.Contains("Sound: stop 142", Output);
		Assert.Contains("Sound: play 140", Output);
	}
}
