/*
 * Drives the map through commands to the running game and checks the scene, place, sounds and
 * output lines that follow. Each test sets event flags on Data before entering a scene, because
 * the rooms and the map read those flags at entry. Run takes command strings such as send, tap,
 * wait, pause and resume, and the asserts search the collected Output. The two helpers read a
 * Button's interactable state, so the current room can be checked as the one place that is off.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MapTests : GameTest {

	static bool Pressable(string path) { return Find(path).GetComponent<Button>().interactable; }
	/// <summary>
	/// Goes through Canvas's transform with FindChild, which in Unity also reaches inactive
	/// children, so the header button is read whether or not it is active.
	/// </summary>
	static bool MapButtonPressable() { return Find("Canvas").transform.FindChild("Header/MapBtn").GetComponent<Button>().interactable; }

	[Fact]
	public void MovingToTheStaffRoomEntersItsOpenScene() {
		Data.SetEventFlg("FLG_STAFF_ROOM_MAP");
		Data.SetEventFlg("FLG_STAFF_ROOM_OPEN");
		Enter("SCENE_LOBBY");
		// PushFloorButton takes the place name; an interstitial and one-shot 28 are logged first,
		// and the 0.1 s wait lets the new scene load.
		Run("send Canvas OnMap", "send Canvas/MapPop/MAP_F1 PushFloorButton StaffRoom");
		Assert.Contains("Ad: interstitial 1 shown and closed", Output);
		Assert.Contains("Sound: one-shot 28", Output);
		Run("wait 0.1");
		Assert.Equal("SCENE_STAFF_ROOM", Data.SceneString);
		Assert.Equal("StaffRoom", Data.DiagnosisPlace);
		Assert.Equal("スタッフルーム", Find("Canvas/RoomName(Clone)/Text").GetComponent<Text>().text);
		// Entering the new room leaves no map popup behind.
		Assert.False(Find("Canvas/MapPop"));
		// the ad's own return used up IsAds: the player's next return brings an orb
		Assert.False(Data.IsAds);
		Run("pause", "resume");
		Assert.True(Find("ORB"));
	}

	[Fact]
	public void TheMapButtonComesWithTheMap() {
		Data.SetEventFlg("FLG_STAFF_ROOM_OPEN");
		Enter("SCENE_STAFF_ROOM");
		Assert.False(Find("Canvas/Header/MapBtn"));
		// Clear comes before the tap, so the analytics check below only sees what the map event
		// logs.
		Clear();
		// The map is picked up by tapping its object in the View, and the 4 s wait lets the
		// event's steps finish.
		Run("tap View/EVENT_STAFF_ROOM_MAP", "wait 4");
		Assert.True(Find("Canvas/Header/MapBtn"));
		Assert.True(MapButtonPressable());
		// still the same room: nothing was reloaded
		Assert.DoesNotContain("Analytics: screen", Output);
	}

	[Fact]
	public void FloorsStepRoundAndTheCurrentPlaceIsOffWhereverItShows() {
		Data.SetEventFlg("FLG_STAFF_ROOM_MAP");
		Enter("SCENE_HOSPITAL_ROOM");
		Run("send Canvas OnMap");
		// HospitalRoom on F2 is the current room, so its button is off while OpeRoom's is on, and
		// the open map takes touch away.
		Assert.False(Pressable("Canvas/MapPop/MAP_F2/HospitalRoom"));
		Assert.True(Pressable("Canvas/MapPop/MAP_F2/OpeRoom"));
		Assert.False(Data.CanTouchFlg);
		// From F2, next gives B1 and then F1, and two prevs from F1 lead back to F2, so the floors
		// form a ring.
		Run("send Canvas/MapPop PushNextButton");
		Assert.False(Find("Canvas/MapPop/MAP_F2"));
		Assert.True(Find("Canvas/MapPop/MAP_B1"));
		Run("send Canvas/MapPop PushNextButton");
		Assert.True(Pressable("Canvas/MapPop/MAP_F1/Lobby"));
		Run("send Canvas/MapPop PushPrevButton", "send Canvas/MapPop PushPrevButton");
		Assert.False(Pressable("Canvas/MapPop/MAP_F2/HospitalRoom"));
		Run("send Canvas/MapPop CloseMapPopup", "wait 0.2");
		Assert.False(Find("Canvas/MapPop"));
		Assert.Contains("Sound: one-shot 27", Output);
		Assert.True(Data.CanTouchFlg);
		// one popup at a time: the item button closes the open map
		Run("send Canvas OnMap", "send Canvas OnItem");
		Assert.False(Find("Canvas/MapPop"));
		Assert.False(Find("Canvas/ItemPop"));
	}

	[Fact]
	public void AClosedPlaceKeepsThePlayerAndTheFirstChoiceIsTheDiagnosis() {
		Data.SetEventFlg("FLG_STAFF_ROOM_MAP");
		Enter("SCENE_LOBBY");
		// OpeRoom has no open flag, so choosing it keeps the lobby and the popup and shows no ad,
		// yet DiagnosisPlace is still set.
		Run("send Canvas OnMap", "send Canvas/MapPop PushNextButton", "send Canvas/MapPop/MAP_F2 PushFloorButton OpeRoom", "wait 0.1");
		Assert.Equal("SCENE_LOBBY", Data.SceneString);
		Assert.True(Find("Canvas/MapPop"));
		Assert.DoesNotContain("Ad:", Output);
		Assert.Equal("OpeRoom", Data.DiagnosisPlace);
		// StaffRoom's second scene is closed: its first one is entered
		Run("send Canvas/MapPop PushPrevButton", "send Canvas/MapPop/MAP_F1 PushFloorButton StaffRoom", "wait 0.1");
		Assert.Equal("SCENE_STAFF_ROOM_DOOR", Data.SceneString);
		// DiagnosisPlace keeps OpeRoom, so the later move to StaffRoom does not overwrite the
		// first choice.
		Assert.Equal("OpeRoom", Data.DiagnosisPlace);
	}
}
