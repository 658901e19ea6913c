// The host's part of the game: what the Unity player would load. Builds the three scenes the scripts
// expect, with only the objects they find by name or hold in fields.
using System;
using UnityEngine;
using UnityEngine.UI;
using TouchScript.Gestures;

public static class Scenes {

	// 3D objects of the shipped rooms under View, named by their event key
	static readonly string[] Touchables = {
		"EVENT_LOBBY_DESK", "TEXT_LOBBY_POSTER", "MAGATAMA_LOBBY", "EVENT_LOBBY_STAFF_DOOR", "EVENT_LOBBY_EXIT",
		"EVENT_STAFF_ROOM_DOOR", "EVENT_STAFF_ROOM_MAP", "EVENT_STAFF_ROOM_LOCKER", "EVENT_EXAM_DESK",
		"EVENT_WC_MIRROR", "EVENT_HOSPITAL_BED", "EVENT_HOSPITAL_NURSE_CALL", "EVENT_OPE_ROOM_BED",
	};

	/// <summary>
	/// Maps each scene name to the method that builds its objects; "Black" gets only one object
	/// carrying LoadScript.
	/// </summary>
	public static void Register() {
		Engine.RegisterScene("Black", () => Obj("LoadScript", null).AddComponent<LoadScript>());
		Engine.RegisterScene("test", BuildTest);
		Engine.RegisterScene("MiniGame", BuildMiniGame);
	}

	// Starts the game as the player does: the first scene is "Black", whose LoadScript goes on to the title.
	public static void Boot() {
		// Registration comes first so the "Black" builder is known before that scene is loaded,
		// and three frames run before Main reads any command.
		Register();
		Application.LoadLevel("Black");
		for (int i = 0; i < 3; i++) {
			Engine.RunFrame();
		}
	}

	/// <summary>
	/// Creates a named object, attaches it under parent with its local transform kept, and sets its
	/// active state only after it is attached.
	/// </summary>
	static GameObject Obj(string name, GameObject parent, bool active = true) {
		GameObject go = new GameObject(name);
		if (null != parent) {
			go.transform.SetParent(parent.transform, false);
		}
		go.SetActive(active);
		return go;
	}

	/// <summary>
	/// Members come in name and value pairs passed to Engine.SetMember, so Add&lt;Image&gt;(go,
	/// "enabled", false) adds an Image and sets its enabled member to false.
	/// </summary>
	static T Add<T>(GameObject go, params object[] members) where T : Component {
		T component = go.AddComponent<T>();
		for (int i = 0; i < members.Length; i += 2) {
			Engine.SetMember(component, (string)members[i], members[i + 1]);
		}
		return component;
	}

	static void BuildTest() {
		GameObject titleManager = Obj("TitleManager", null);
		GameObject titleMain = Obj("TitleMain", null);
		Add<Button>(Obj("MiniGameBtn", titleMain));
		// The button object is looked up under TitleMain and passed into MainTitleScript's
		// MiniGameBtn member.
		Add<MainTitleScript>(titleMain, "MiniGameBtn", titleMain.transform.FindChild("MiniGameBtn").gameObject);
		Add<Animator>(titleMain, "end", "Anim_title_end:StartGame");

		GameObject fullImg = Obj("FullImgCanvas", null);
		Add<Image>(Obj("Image", fullImg), "enabled", false);
		// BackBtn starts inactive, and EventController reaches it through its FullImageBackBtn
		// member.
		GameObject backBtn = Obj("BackBtn", fullImg, false);
		Add<Button>(backBtn);
		Add<GoogleAnalyticsV4>(Obj("GAv4", null));
		Add<TimerController>(Obj("GameData", null));
		Add<AdfrikunScript>(Obj("AdfurikunUtility", null));

		// Manager, Canvas, CameraObject and View start inactive, and TitleController holds them in
		// its members.
		GameObject manager = Obj("Manager", null, false);
		GameObject canvas = Obj("Canvas", null, false);
		GameObject header = Obj("Header", canvas);
		Add<Button>(Obj("MapBtn", header));
		GameObject itemBtn = Obj("ItemBtn", header);
		Add<Button>(itemBtn);
		Add<Image>(Obj("Icon", itemBtn), "enabled", false);
		GameObject magatama = Obj("Magatama", header);
		Add<Text>(Obj("Text", magatama));
		Add<MagatamaScript>(magatama, "Text", magatama.transform.FindChild("Text").gameObject);
		GameObject message = Obj("Message", canvas, false);
		Add<MessageScript>(message);
		Add<Text>(Obj("Text", message));
		GameObject item = Obj("Item", canvas, false);
		Add<Image>(Obj("Image", item));
		Add<UIController>(canvas);

		GameObject cameraObject = Obj("CameraObject", null, false);
		Add<Camera>(Obj("Main Camera", cameraObject));
		GameObject view = Obj("View", null, false);
		Add<MeshRenderer>(Obj("Sphere", view));
		// Each shipped room object gets a collider, a TapGesture and an EventView, and is named by
		// its event key.
		foreach (string key in Touchables) {
			GameObject touchable = Obj(key, view);
			Add<BoxCollider>(touchable);
			Add<TapGesture>(touchable);
			Add<EventView>(touchable);
		}
		Obj("Lamp", view);
		// The ghost object carries only OpeRoomGhostView, with no collider or gesture.
		Add<OpeRoomGhostView>(Obj("EVENT_OPE_ROOM_GHOST", view));

		// The controllers are added after every object they reference exists, because their
		// members are set from those objects right away.
		Add<EventController>(manager, "Message", message, "FullImage", fullImg, "FullImageBackBtn", backBtn,
			"Item", item, "UICamera", cameraObject);
		Add<TitleController>(titleManager, "Manager", manager, "Canvas", canvas, "CameraObject", cameraObject, "View", view);
	}

	static void BuildMiniGame() {
		GameObject manager = Obj("Manager", null);
		GameObject eventCanvas = Obj("EventCanvas", null);
		Add<Image>(Obj("Image", eventCanvas), "enabled", false);
		GameObject backBtn = Obj("EventCanvasBackBtn", eventCanvas, false);
		Add<Button>(backBtn);

		GameObject canvas = Obj("Canvas", null);
		GameObject baseObj = Obj("Base", canvas);
		Add<Text>(Obj("Text", baseObj));
		Add<MiniGameTimerManager>(baseObj.transform.FindChild("Text").gameObject);
		// Adds Key1, Key2 and Key3 under Base, each with its Image disabled.
		for (int i = 1; i <= 3; i++) {
			Add<Image>(Obj("Key" + i, baseObj), "enabled", false);
		}
		Add<MiniGameUIManager>(canvas);

		GameObject keyEffect = Obj("KeyEffect", null);
		Add<KeyEffectScript>(keyEffect, "Effect01", Obj("Effect01", keyEffect));
		// The inner Obj call runs first, so CameraObject exists before Main Camera is put under
		// it.
		Add<Camera>(Obj("Main Camera", Obj("CameraObject", null)));
		Add<MeshRenderer>(Obj("Sphere", Obj("View", null)));
		// MiniGameManager is added last, once EventCanvas and its back button exist.
		Add<MiniGameManager>(manager, "EventCanvas", eventCanvas, "EventCanvasBackBtn", backBtn);
	}
}
