/*
 * Checks the title screen: continuing, starting over, its extra buttons, the background for the
 * saved scene and the vibration setting. Tests set Data before Restart so the title reads it as
 * saved state. Several call Restart after an action to show what was saved and what was reset.
 */
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class TitleTests : GameTest {

	static Image Background { get { return Find("FullImgCanvas/Image").GetComponent<Image>(); } }

	[Fact]
	public void StartContinuesAtTheSavedScene() {
		Assert.Contains("Sound: play 140", Output);
		// The mini-game button is hidden at first, and the title music 140 plays.
		Assert.False(Find("TitleMain/MiniGameBtn"));
		Data.SceneString = "SCENE_LOBBY";
		Restart();
		// PushStart enters SCENE_LOBBY, the scene saved before the restart, and stops 140.
		Run("send TitleMain PushStart", "wait 1");
		Assert.False(Find("TitleMain"));
		Assert.Contains("Sound: stop 140", Output);
		Assert.Equal("受付", Find("Canvas/RoomName(Clone)/Text").GetComponent<Text>().text);
	}

	[Fact]
	public void NewGameWipesProgressAndStartsTheOpening() {
		Data.SceneString = "SCENE_WC";
		Data.SetEventFlg("FLG_WC_MIRROR");
		Data.SetItemGet("item_brush");
		Data.ReduceMagatama(3);
		Restart();
		Run("send TitleMain PushNewGame", "send FullImgCanvas/NewGamePop PushBtn true");
		// The opening background shows at once while TitleMain stays; 0.5 s later the title and
		// popup are gone and the story runs.
		Assert.Equal("op_hospital", Background.sprite.name);
		Assert.True(Find("TitleMain"));
		Run("wait 0.5");
		Assert.False(Find("TitleMain"));
		Assert.False(Find("FullImgCanvas/NewGamePop"));
		Assert.True(Find("FullImgCanvas/PREFAB_STORY"));
		Restart();
		// After a restart the saved scene is SCENE_OP, the flag and item are cleared and the three
		// spent magatama are back to 5.
		Assert.Equal("SCENE_OP", Data.SceneString);
		Assert.False(Data.GetEventFlg("FLG_WC_MIRROR"));
		Assert.False(Data.GetItem("item_brush"));
		Assert.Equal(5, Data.GetAllMagatama());
	}

	[Fact]
	public void TitleExtrasOpenTheirPopupsAndLinks() {
		// All four buttons are pressed in a row: the config and share popups open, and the portal
		// and store links log their URLs.
		Run("send TitleMain PushConfig", "send TitleMain PushShare", "send TitleMain PushPotalSite", "send TitleMain PushLink");
		Assert.True(Find("FullImgCanvas/ConfigPop"));
		Run("send FullImgCanvas/SharePop PushClose", "wait 0.1");
		Assert.False(Find("FullImgCanvas/SharePop"));
		Assert.Contains("OpenURL: https://portal.example/", Output);
		Assert.Contains("OpenURL: market://details?id=", Output);
		// signs in only the first time
		Run("send TitleMain PushAchievement", "send TitleMain PushAchievement");
		Assert.Single(Regex.Matches(Output, "Play Games: signed in"));
		Assert.Equal(2, Regex.Matches(Output, "Play Games: achievements shown").Count);
	}

	[Fact]
	public void NewGamePopupNoKeepsProgressAndYesKeepsWhatOutlivesAGame() {
		Data.SetItemGet("item_brush");
		// PushBtn false only closes the popup, and progress stays.
		Run("send TitleMain PushNewGame", "send FullImgCanvas/NewGamePop PushBtn false", "wait 1");
		Assert.False(Find("FullImgCanvas/NewGamePop"));
		Assert.True(Find("TitleMain"));
		Assert.True(Data.GetItem("item_brush"));
		Data.SetAchievement("3");
		Data.ClearCount = 2;
		Data.IsVIBRATE = false;
		// Yes wipes items but keeps achievements, ClearCount and the vibration setting across the
		// restart.
		Run("send TitleMain PushNewGame", "send FullImgCanvas/NewGamePop PushBtn true", "wait 1");
		Restart();
		Assert.False(Data.GetItem("item_brush"));
		Assert.True(Data.IsAchievement("3"));
		Assert.Equal(2, Data.ClearCount);
		Assert.False(Data.IsVIBRATE);
	}

	[Fact]
	public void TitleShowsTheSavedScenesBackground() {
		Data.SceneString = "SCENE_MORTUARY_DOOR";
		Restart();
		// A flat scene's sprite is named after it, such as mortuary_door.
		Assert.Equal("mortuary_door", Background.sprite.name);
		// a flat scene that the first sheet lacks is looked up on the second
		Data.SceneString = "SCENE_ED_BAD";
		Restart();
		Assert.Equal("ed_bad", Background.sprite.name);
		// a 360 scene goes on the sphere and turns the camera
		Data.SceneString = "SCENE_STAFF_ROOM_DOOR";
		Restart();
		// For a 360 scene the flat image is off; after PushStart it is on the sphere, with field
		// of view 60 and yaw 90.
		Assert.False(Background.enabled);
		Run("send TitleMain PushStart", "wait 1");
		Assert.Equal("staff_room_door", Find("View/Sphere").GetComponent<MeshRenderer>().material.mainTexture.name);
		Assert.Equal(60, Find("CameraObject/Main Camera").GetComponent<Camera>().fieldOfView);
		Assert.Equal(90, Find("CameraObject").transform.eulerAngles.y, 3);
	}

	[Fact]
	public void ConfigTurnsVibrationOffAndOn() {
		// Runs once with vibration off and once on: tapping the lobby exit logs Handheld.Vibrate
		// only when it is on.
		foreach (string on in new[] { "false", "true" }) {
			Restart();
			Run("send TitleMain PushConfig", "send FullImgCanvas/ConfigPop PushVibrate " + on, "send FullImgCanvas/ConfigPop PushClose", "wait 0.1");
			Assert.False(Find("FullImgCanvas/ConfigPop"));
			Clear();
			Enter("SCENE_LOBBY");
			Run("tap View/EVENT_LOBBY_EXIT");
			Assert.Equal(on == "true", Output.Contains("Handheld.Vibrate"));
		}
	}
}
