/*
 * Builds the title screen in Start: it stops the previous BGM and draws the saved scene's
 * background behind the title. When GlobalObject's StringParam is "game", it removes the TitleMain
 * object and switches on the four game objects at once. Otherwise it plays the title BGM.
 * SetBackground uses the scene's camera_fov as the switch: 0 shows a flat sprite on FullImgCanvas,
 * any other value textures the view's sphere and sets the camera's field of view and yaw.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

/// <summary>
/// タイトル画面: セーブしているシーンの背景をタイトルの後ろに出し、ゲーム開始でゲームのオブジェクトを有効にする
/// </summary>
public class TitleController : MonoBehaviour {
	//タイトルのBGM
	private const string TITLE_BGM = "140";

	//ゲーム開始まで非表示のオブジェクト
	[SerializeField] private GameObject Manager;
	[SerializeField] private GameObject Canvas;
	[SerializeField] private GameObject CameraObject;
	[SerializeField] private GameObject View;

	// Use this for initialization
	void Start () {
		//前のシーンのループ音(BGM)を止める
		SoundController.GetInstance().StopBGM();
		//ゲームからの遷移ならタイトルを出さずにゲームへ
		if (GlobalObject.getInstance().StringParam.Equals("game")) {
			Destroy(GameObject.Find("TitleMain"));
			SetBackground();
			ActiveGameManager();
		} else {
			SetBackground();
			SoundController.GetInstance().PlayEnvironmentalBGM(TITLE_BGM, 1f);
		}
	}

	//セーブしているシーンの背景を表示
	public void SetBackground(){
		SceneData.Param scene = GameData.GetInstance().GetSceneDic()[GameData.GetInstance().SceneString];
		Image image = GameObject.Find("FullImgCanvas/Image").GetComponent<Image>();
		//平面のシーン
		if (scene.camera_fov == 0) {
			Sprite[] sprites = Resources.LoadAll<Sprite>("Background/Background");
			// The sprite is looked up in the first sheet and then in the second. If neither holds
			// it, Array.Find returns null and the image is enabled with no sprite.
			if (null == Array.Find(sprites, sprite => sprite.name.Equals(scene.texture_name))) {
				sprites = Resources.LoadAll<Sprite>("Background/Background2");
			}
			image.sprite = Array.Find(sprites, sprite => sprite.name.Equals(scene.texture_name));
			image.enabled = true;
		} else {//360度のシーン
			image.enabled = false;
			View.transform.FindChild("Sphere").GetComponent<MeshRenderer>().material.mainTexture = Resources.Load<Texture2D>("Background/" + scene.texture_name);
			CameraObject.transform.FindChild("Main Camera").GetComponent<Camera>().fieldOfView = scene.camera_fov;
			CameraObject.transform.eulerAngles = new Vector3(0, scene.camera_rotate, 0);
		}
	}

	//ゲームのオブジェクトを有効にする
	public void ActiveGameManager(){
		Manager.SetActive(true);
		Canvas.SetActive(true);
		CameraObject.SetActive(true);
		View.SetActive(true);
	}
}
