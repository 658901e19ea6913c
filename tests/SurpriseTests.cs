using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SurpriseTests : GameTest {

	static string Count { get { return Find("Canvas/Header/Magatama/Text").GetComponent<Text>().text; } }

	// the app was in the background for that many minutes
	static void AwayFor(int minutes) {
		PlayerPrefs.SetString("MagatamaPauseTime", DateTime.Now.AddMinutes(-minutes).Ticks.ToString());
	}

	[Fact]
	public void MailArrivesInARoomAndCloses() {
		Enter("SCENE_LOBBY");
		Run("wait 59");
		Assert.False(Find("MAIL"));
		Run("wait 91");
		Assert.Equal("うしろ", Find("MAIL/Text").GetComponent<Text>().text);
		Assert.Equal(1, Data.MailNo);
		Run("tap View/TEXT_LOBBY_POSTER");
		Assert.False(Find("Canvas/Message"));
		Run("send MAIL PushMail");
		Assert.False(Find("MAIL/Text"));
		Run("wait 1");
		Assert.False(Find("MAIL"));
		Assert.True(Data.CanTouchFlg && Data.CanPushUIFlg);
	}

	[Fact]
	public void SurpriseIsDroppedWhileInputIsBusyAndTheWCBlindfolds() {
		// the desk's image holds touch: the mail is dropped for the whole visit
		Enter("SCENE_LOBBY");
		Run("tap View/EVENT_LOBBY_DESK", "wait 150");
		Assert.False(Find("MAIL"));
		Run("send Manager PushFullImageBackBtn", "wait 150");
		Assert.False(Find("MAIL"));
		// the fifth mail
		Data.MailNo = 4;
		Enter("SCENE_LOBBY");
		Run("wait 150");
		Assert.Equal("ゆ　　　び", Find("MAIL/Text").GetComponent<Text>().text);
		Assert.Contains("No:15", Output);
		// an open popup holds the blindfold back
		Enter("SCENE_WC");
		Run("send Canvas OnItem", "wait 150");
		Assert.False(Find("BLINDFOLD"));
		Enter("SCENE_WC");
		for (int i = 0; i < 300 && !Find("BLINDFOLD"); i++) {
			Run("wait 0.5");
		}
		Assert.False(Find("MAIL"));
		Assert.Contains("No:4", Output);
		Assert.False(Data.CanTouchFlg || Data.CanPushUIFlg);
		// it goes after its animation and gives input back
		Run("wait 1");
		Assert.False(Find("BLINDFOLD"));
		Assert.True(Data.CanTouchFlg && Data.CanPushUIFlg);
	}

	[Fact]
	public void ResumeRecoversMagatamaAndBringsAnOrb() {
		Enter("SCENE_LOBBY");
		Data.ReduceMagatama(4);
		// in the background no frame runs: no mail comes, nothing recovers
		Run("pause", "wait 400");
		Assert.Equal(1, Data.GetAllMagatama());
		Assert.False(Find("MAIL"));
		AwayFor(11);
		Run("resume");
		Assert.Equal("3", Count);
		Assert.True(Find("ORB"));
		// the minute left over counts on, in another room too
		Enter("SCENE_EXAMINATION_ROOM");
		Run("wait 241");
		Assert.Equal("4", Count);
	}

	[Fact]
	public void ResumeCapsRecoveryAndSkipsTheOrbAfterAnAdOverAPopupOrInAStory() {
		Enter("SCENE_LOBBY");
		Data.ReduceMagatama(1);
		Data.IsAds = true;
		Run("pause");
		AwayFor(60 * 24);
		Run("resume");
		Assert.Equal(5, Data.GetAllMagatama());
		Assert.False(Find("ORB"));
		Assert.False(Data.IsAds);
		Run("send Canvas OnItem", "pause", "resume");
		Assert.False(Find("ORB"));
		Run("send Canvas OnItem", "pause", "resume", "pause", "resume");
		Assert.Single(Engine.Roots.Where(o => o.name == "ORB"));
		Enter("SCENE_OP");
		Run("pause", "resume");
		Assert.False(Find("ORB"));
	}
}
