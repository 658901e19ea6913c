/*
 * Handles the mini game's header buttons: Map and Exit each open one popup under this canvas.
 * Pressing either while a popup is open closes that popup instead. CheckCreateHeaderPopup gates
 * both: it refuses while UI presses are locked in GameData or a popup is open, and it turns touch
 * off. ClosePopup destroys the popup, resumes the timer and turns touch back on after 0.1 seconds.
 * SetKeyImg lights one key icon per taken key.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UniRx;
using System;

public class MiniGameUIManager : MonoBehaviour {

    /*===================================
            メンバ変数
        ===================================*/
    private GameObject OpenPopup;     //今開いているポップアップ

    /*===================================
            MonoBehaviour
        ===================================*/
	// Use this for initialization
	void Start () {

        //鍵の表示を今の状況に合わせて表示
        SetKeyImg();
    }

	//開くポップアップがないか確認する
	private bool CheckCreateHeaderPopup()
	{
		//UI触れないなら帰る
		if (!GameData.GetInstance().CanPushUIFlg)
		{
			// Returning here leaves touch as it was. Past this point touch is turned off, even
			// when the call then fails because a popup is open.
			return false;
		}

		// とりあえずタッチ不可に
		GameData.GetInstance().CanTouchFlg = false;

		//すでに開いいるウィンドウがないか確認
		if (null != OpenPopup)
		{
			return false;
		}

		OpenPopup = null;
		return true;
	}

	/*===================================
		ボタンクリック時用メソッド
	===================================*/

    //マップ
    public void OnMap()
    {
        //チェックし呼ばない
        if (!CheckCreateHeaderPopup())
        {
            //開いているポップアップだけ閉じる
            if (null != OpenPopup)
            {
                // Either header button closes whichever popup is open, so a second press acts as a
                // toggle.
                ClosePopup();
            }
            return;
        }

        // とりあえずタッチ不可に
        GameData.GetInstance().CanTouchFlg = false;


		//とりあえずタッチ不可に
		GameData.GetInstance().CanTouchFlg = false;

        //ポップアップの生成
        GameObject go = (GameObject)Instantiate(Resources.Load("Prefab/MiniGame/MapPop"), Vector3.zero, Quaternion.identity);
        go.transform.SetParent(transform, false);
        OpenPopup = go;
    }

    //やめるボタン
    public void OnExit()
    {
        //チェックし呼ばない
        if (!CheckCreateHeaderPopup())
        {
            //開いているポップアップだけ閉じる
            if (null != OpenPopup)
            {
                ClosePopup();
            }
            return;
        }

        //とりあえずタッチ不可に
        GameData.GetInstance().CanTouchFlg = false;

        //ポップアップの生成
        GameObject go = (GameObject)Instantiate(Resources.Load("Prefab/MiniGame/ExitPop"), Vector3.zero, Quaternion.identity);
        go.transform.SetParent(transform, false);
        OpenPopup = go;

        //タイマーを止める
        GameObject.Find("Canvas/Base/Text").GetComponent<MiniGameTimerManager>().isStop = true;
    }

    //開いたポップアップを消す
    public void ClosePopup()
    {
        if (null != OpenPopup)
        {
            Destroy(OpenPopup);
        }

        OpenPopup = null;

        //タイマー進める
        GameObject.Find("Canvas/Base/Text").GetComponent<MiniGameTimerManager>().isStop = false;

        //ちょっち時間遅らせて
        Observable.Timer(TimeSpan.FromSeconds(0.1f)).Subscribe(_ =>
        {
            // Touch comes back 0.1 seconds after the close, not at once, and the timer resumes
            // even for the map popup.
            GameData.GetInstance().CanTouchFlg = true;
        });
    }

    //鍵の画像表示
    public void SetKeyImg()
    {
        Dictionary<int, bool> keyDic = GameData.GetInstance().GetKeyPlaceList();

        //鍵持ってる場所の数で回す
        int i = 1;
        // Icons light in order, not by place: with two taken keys, Key1 and Key2 are enabled. This
        // method never turns an icon off.
        foreach (int key in keyDic.Keys)
        {
            if (keyDic[key])
            {
                transform.FindChild("Base/Key" + i).GetComponent<Image>().enabled = true;
                i++;
            }
        }
    }

	public void PlaySE(string se_name)
	{
		SoundController.GetInstance().PlaySEWithVolume(se_name, 1.0f);
	}
}
