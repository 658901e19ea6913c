using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class TitleTests : GameTest {

	[Fact]
	public void StartContinuesAtTheSavedScene() {
		Assert.Contains("Sound: play 140", Output);
		Assert.False(Find("TitleMain/MiniGameBtn"));
		Data.SceneString = "SCENE_LOBBY";
		Restart();
		Run("send TitleMain PushStart", "wait 1");
		Assert.False(Find("TitleMain"));
		Assert.Contains("Sound: stop 140", Output);
		Assert.Equal("受付", Find("Canvas/RoomName(Clone)/Text").GetComponent<Text>().text);
	}
}
