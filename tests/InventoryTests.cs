/*
 * Exercises the item popup under Canvas/ItemPop. Each test grants items through GameData, enters a
 * scene and opens the popup by sending OnItem to Canvas. It then picks icons and presses the
 * popup's buttons through typed commands, and checks the sprites, texts, button states, GameData
 * items and flags, and the printed sound lines that result.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class InventoryTests : GameTest {

	const string Pop = "Canvas/ItemPop";

	/// <summary>
	/// Builds a command that sends the named button method to the popup root.
	/// </summary>
	static string Press(string method) { return "send Canvas/ItemPop " + method; }
	/// <summary>
	/// Each held item's icon sits under ItemListBack and is named by its item key, so a pick is
	/// PushItemIcon sent to that object.
	/// </summary>
	static string Pick(string key) { return "send Canvas/ItemPop/ItemListBack/" + key + " PushItemIcon"; }
	static string Sprite(string path) { return Find(path).GetComponent<Image>().sprite.name; }
	static string Text(string path) { return Find(path).GetComponent<Text>().text; }
	/// <summary>
	/// Graphic starts white, so a red channel below 1 means the icon has been tinted as the
	/// selected one.
	/// </summary>
	static bool Framed(string key) { return Find(Pop + "/ItemListBack/" + key).GetComponent<Image>().color.r < 1; }

	[Fact]
	public void UsingTheKeyOpensTheStaffRoomDoor() {
		// without the key the door is only locked
		Enter("SCENE_STAFF_ROOM_DOOR");
		Run("tap View/EVENT_STAFF_ROOM_DOOR");
		Assert.Equal("鍵がかかっている。", Text("Canvas/Message/Text"));
		Data.SetItemGet("item_staffroom_key");
		Enter("SCENE_STAFF_ROOM_DOOR");
		// Uses the key and waits 0.2 s; by then the popup is gone and the header icon shows the
		// key as the item in use.
		Run("send Canvas OnItem", Pick("item_staffroom_key"), Press("PushItemUse"), "wait 0.2");
		Assert.False(Find(Pop));
		Assert.Equal("icon_item_staffroom_key", Sprite("Canvas/Header/ItemBtn/Icon"));
		Run("tap View/EVENT_STAFF_ROOM_DOOR");
		Assert.Equal("鍵が開いた。", Text("Canvas/Message/Text"));
		// After 4 s the door's sequence has finished: the flag is set, the key is used up and the
		// scene has moved on.
		Run("wait 4");
		Assert.True(Data.GetEventFlg("FLG_STAFF_ROOM_OPEN"));
		Assert.False(Data.GetItem("item_staffroom_key"));
		Assert.Equal("SCENE_STAFF_ROOM", Data.SceneString);
	}

	[Fact]
	public void SelectingShowsTheDetailAndSelectingAgainPutsTheItemAway() {
		// six held items: five to a row
		foreach (string key in new[] { "item_5", "item_6" }) {
			// The two extra list entries carry only a key, which is enough for them to get icons.
			// With them, six items are held.
			Resources.Load<ItemData>("Xml/Data/ItemData").list.Add(new ItemData.Param { key = key });
		}
		foreach (string key in new[] { "item_staffroom_key", "item_brush", "item_charm", "item_amulet", "item_5", "item_6" }) {
			Data.SetItemGet(key);
		}
		Data.SetItem = "item_charm";
		Enter("SCENE_STAFF_ROOM_DOOR");
		Run("send Canvas OnItem");
		Assert.Equal(new Vector3(-264, -63, 0), Find(Pop + "/ItemListBack/item_6").transform.localPosition);
		// the item in use is selected again
		Assert.Equal("白紙のお札", Text(Pop + "/ItemDetail/Name"));
		Assert.True(Framed("item_charm"));
		Run(Pick("item_brush"));
		Assert.Equal("item_brush", Sprite(Pop + "/ItemDetail/Image"));
		Assert.Equal("墨の乾いた古い筆。", Text(Pop + "/ItemDetail/Text"));
		Assert.True(Find(Pop + "/ItemBtn/Match").GetComponent<Button>().interactable);
		Assert.False(Framed("item_charm"));
		// Picking the selected item a second time deselects it: the detail and the buttons are
		// removed, and SetItem is emptied.
		Run(Pick("item_brush"));
		Assert.False(Find(Pop + "/ItemDetail"));
		Assert.False(Find(Pop + "/ItemBtn"));
		Assert.Equal("", Data.SetItem);
		Run(Press("CloseItemPopup"));
		// The AudioSource stub prints this line for a one-shot clip named 27.
		Assert.Contains("Sound: one-shot 27", Output);
		// Closing with nothing in use leaves the header icon disabled.
		Assert.False(Find("Canvas/Header/ItemBtn/Icon").GetComponent<Image>().enabled);
		// another item in use: the door's event goes on, and a held key is hinted at
		Run("wait 0.2", "send Canvas OnItem", Pick("item_brush"), Press("PushItemUse"), "wait 0.2", "tap View/EVENT_STAFF_ROOM_DOOR");
		Assert.Equal("鍵がかかっている。受付の鍵が合いそうだ。", Text("Canvas/Message/Text"));
	}

	[Fact]
	public void CombiningMakesTheAmuletAndRefusesOtherPairs() {
		Data.SetItemGet("item_staffroom_key");
		Data.SetItemGet("item_brush");
		Data.SetItemGet("item_charm");
		// over the desk's close-up, which its event leaves open
		Enter("SCENE_EXAMINATION_ROOM");
		Run("tap View/EVENT_EXAM_DESK", "send Canvas OnItem", Pick("item_charm"), Press("PushItemMatch"));
		Assert.False(Find(Pop + "/ItemDetail"));
		Assert.Equal("白紙のお札", Text(Pop + "/MatchDetail/Before/Text"));
		Assert.Equal("item_back", Sprite(Pop + "/ItemBtn/Use"));
		// the same item counts as no pick
		Run(Pick("item_charm"));
		Assert.False(Find(Pop + "/MatchDetail/After/Image").GetComponent<Image>().enabled);
		Assert.False(Find(Pop + "/ItemBtn/Match").GetComponent<Button>().interactable);
		// The charm and the key make no pair: the After slot and the match text are shown, but no
		// amulet is made.
		Run(Pick("item_staffroom_key"), Press("PushItemMatch"));
		Assert.Equal("スタッフルームの鍵", Text(Pop + "/MatchDetail/After/Text"));
		Assert.True(Find(Pop + "/MatchDetail/Text").GetComponent<Text>().enabled);
		Assert.False(Data.GetItem("item_amulet"));
		// The charm and the brush do pair: the amulet is added, the charm is used up and the brush
		// is kept.
		Run(Pick("item_brush"), Press("PushItemMatch"));
		Assert.True(Data.GetItem("item_amulet"));
		Assert.True(Data.GetItem("item_brush"));
		Assert.False(Data.GetItem("item_charm"));
		Assert.Equal("護符ができた", Text(Pop + "/MatchEnd/Text"));
		Assert.Equal("item_amulet", Sprite(Pop + "/MatchEnd/Image"));
		Assert.Equal("お札に文字を書き入れた。", Text("Canvas/Message/Text"));
		Assert.Contains("Sound: one-shot 113", Output);
		Assert.Equal("", Data.SetItem);
		Assert.False(Find(Pop + "/ItemListBack/item_charm"));
		Assert.Equal("icon_item_amulet", Sprite(Pop + "/ItemListBack/item_amulet"));
		// After 3.1 s, achievement 2 is recorded and the desk close-up and its back button are
		// still open.
		Run("wait 3.1");
		Assert.True(Data.IsAchievement("2"));
		Assert.True(Find("FullImgCanvas/PREFAB_EXAM_DESK"));
		Assert.True(Find("FullImgCanvas/BackBtn"));
	}

	[Fact]
	public void BackLeavesCombiningOnTheItemInUseAndPushBackInMatchClearsTheSelection() {
		Data.SetItemGet("item_brush");
		Data.SetItemGet("item_charm");
		Data.SetItem = "item_brush";
		Enter("SCENE_LOBBY");
		// While combining, the Use button shows item_back. Pressing it leaves combining and
		// restores the earlier item in use, dropping the charm pick.
		Run("send Canvas OnItem", Press("PushItemMatch"), Pick("item_charm"), Press("PushItemUse"));
		Assert.False(Find(Pop + "/MatchDetail"));
		Assert.Equal("item_button_use", Sprite(Pop + "/ItemBtn/Use"));
		Assert.False(Framed("item_charm"));
		Assert.True(Framed("item_brush"));
		Assert.Equal("筆", Text(Pop + "/ItemDetail/Name"));
		Assert.Equal("item_brush", Data.SetItem);
		Run(Press("PushItemMatch"), Pick("item_charm"), Press("PushItemMatch"));
		Assert.True(Find(Pop + "/MatchEnd"));
		// From the result view, PushBackInMatch returns to the list with no item detail shown.
		Run(Press("PushBackInMatch"));
		Assert.False(Find(Pop + "/MatchEnd"));
		Assert.False(Find(Pop + "/MatchDetail"));
		Assert.True(Find(Pop + "/ItemBtn"));
		Assert.False(Framed("item_amulet"));
		Assert.Equal("", Text(Pop + "/ItemDetail/Name"));
	}
}
