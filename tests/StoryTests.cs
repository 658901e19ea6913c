/*
 * Follows the story prefab from a new game through the opening to the lobby, and on to the bad and
 * best endings. NewGame confirms a new game and waits a second for the opening. TapExit taps the
 * lobby exit three times and waits 4 s, which the ending tests use to leave. Lines move on by
 * NextEvent sent to PREFAB_STORY, with waits that let each line finish showing.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class StoryTests : GameTest {

	const string Story = "FullImgCanvas/PREFAB_STORY";

	static string TextOf(string path) { return Find(path).GetComponent<Text>().text; }

	void NewGame() {
		Run("send TitleMain PushNewGame", "send FullImgCanvas/NewGamePop PushBtn true", "wait 1");
	}

	void TapExit() {
		Run("tap View/EVENT_LOBBY_EXIT", "tap View/EVENT_LOBBY_EXIT", "tap View/EVENT_LOBBY_EXIT", "wait 4");
	}

	[Fact]
	public void NewGamePlaysTheOpeningToTheLobby() {
		NewGame();
		Assert.Equal("op_1", Find("FullImgCanvas/Image").GetComponent<Image>().sprite.name);
		Assert.Contains("Sound: play 141", Output);
		Assert.False(Find("Canvas/Header"));
		Run("wait 5");
		// After 5 s the narration line is in sText.
		Assert.Equal("夏の夜、僕たちは町外れの廃病院に肝試しに来た。", TextOf(Story + "/sText/Text"));
		// a second tap before the line shows: each line in its turn
		Run("send " + Story + " NextEvent", "wait 0.2", "send " + Story + " NextEvent", "wait 0.4");
		// The first spoken line shows 0.6 s after the first tap, and the next one follows a second
		// later.
		Assert.Equal("「ねえ、本当に入るの？」", TextOf(Story + "/Text"));
		Run("wait 1");
		Assert.Equal("友人の声が、暗い廊下に響いた。", TextOf(Story + "/Text"));
		Run("send " + Story + " NextEvent", "wait 1");
		Assert.Equal("――その時、背後で扉の閉まる音がした。", TextOf(Story + "/sText/Text"));
		// The door-closing line brings the Back_Amim object.
		Assert.True(Find(Story + "/Back_Amim"));
		// a timed step ignores taps
		Run("send " + Story + " NextEvent", "wait 1");
		Assert.DoesNotContain("one-shot 20", Output);
		// The timed step then ends by itself into the lobby and stops the opening music 141.
		Run("wait 5");
		Assert.Equal("SCENE_LOBBY", Data.SceneString);
		Assert.Equal("受付", TextOf("Canvas/RoomName(Clone)/Text"));
		Assert.Contains("Sound: stop 141", Output);
	}

	[Fact]
	public void OpeningSkipGoesStraightToTheLobby() {
		NewGame();
		// PushOPSkip loads the lobby, header included, at once.
		Run("send " + Story + " PushOPSkip", "wait 0.1");
		Assert.Equal("SCENE_LOBBY", Data.SceneString);
		Assert.True(Find("Canvas/Header"));
	}

	[Fact]
	public void BadEndingShowsTheResultAndDiagnosis() {
		NewGame();
		Run("send " + Story + " PushOPSkip", "wait 0.1");
		// DiagnosisPlace WC is what the diagnosis title after PushDiagnosis names.
		Data.DiagnosisPlace = "WC";
		TapExit();
		Assert.Equal("SCENE_ED_BAD", Data.SceneString);
		Run("send " + Story + " NextEvent", "wait 3", "send " + Story + " NextEvent", "wait 3");
		// The bad end raises ClearCount to 1, logs No:16 and shows a 50% rate, with a hint taken
		// from the achievement table.
		Assert.Equal(1, Data.ClearCount);
		Assert.Contains("No:16", Output);
		Assert.Equal("50%", TextOf(Story + "/Recode/Point"));
		Assert.Contains(TextOf(Story + "/Recode/Hint"), Data.GetAchievementDic().Values.Select(a => a.hint));
		Run("send " + Story + " PushDiagnosis");
		Assert.Equal("御手洗から探索を始めたあなたは", TextOf(Story + "/Diagnosis/TypeTitle"));
		Assert.Equal("慎重タイプ", TextOf(Story + "/Diagnosis/Type"));
		// PushTop with Yes on the share popup returns to the title, which now shows the mini-game
		// button.
		Run("send " + Story + " PushTop", "send FullImgCanvas/ShareEDPop OnYes", "wait 0.1");
		Assert.True(Find("TitleMain/MiniGameBtn"));
	}

	[Fact]
	public void AmuletLeadsToTheBestEndingWhichCompletesTheRate() {
		// every achievement that a shipped event grants; the best ending grants 14
		foreach (EventData.Param step in Resources.Load<EventData>("Xml/Data/EventData").list.Where(p => p.event_content == "GET_ACHIEVEMENT")) {
			Data.SetAchievement(step.content);
		}
		// With the amulet as the set item, the first two exit taps log no EVENT_LOBBY_EXIT, and
		// the next three end in SCENE_ED_BEST.
		Data.SetItemGet("item_amulet");
		Data.SetItem = "item_amulet";
		Enter("SCENE_LOBBY");
		Run("tap View/EVENT_LOBBY_EXIT", "tap View/EVENT_LOBBY_EXIT");
		Assert.DoesNotContain("EVENT:EVENT_LOBBY_EXIT", Output);
		TapExit();
		Assert.Equal("SCENE_ED_BEST", Data.SceneString);
		Run("send " + Story + " NextEvent", "wait 1", "send " + Story + " NextEvent", "wait 3");
		Assert.True(Data.IsAchievement("14"));
		Assert.Contains("No:17", Output);
		Assert.Equal("100%", TextOf(Story + "/Recode/Point"));
		Assert.Contains("No:18", Output);
		// no place chosen on the map: the diagnosis is empty
		Run("send " + Story + " PushDiagnosis");
		Assert.Equal("タイプ", TextOf(Story + "/Diagnosis/Type"));
		Assert.Equal(string.Empty, TextOf(Story + "/Diagnosis/Content"));
	}
}
