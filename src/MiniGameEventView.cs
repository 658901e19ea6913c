/*
 * Routes mini-game touches to the MiniGameManager on the Manager object. Tap gestures first check
 * CanTouchFlg and the EventCanvas image, buttons check CanPushUIFlg, and an event starts only when
 * SetEvent accepts it.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using TouchScript.Gestures;

/// <summary>
/// ミニゲームで触れるもの: 場所(名前はイベントキー)はタップかボタンでそのイベントを起動、メスのボタンは鍵を取る
/// </summary>
public class MiniGameEventView : MonoBehaviour {

    private void OnEnable() {
        if (null != this.GetComponent<TapGesture>()) {
            // Subscribes on each enable, and only when a TapGesture is on the same object.
            this.GetComponent<TapGesture>().Tapped += TouchEvent;
        }
    }

    /* タッチ時のイベント(360度の場所) */
    public void TouchEvent(object sender, EventArgs e) {

        // 触れない時、EventCanvasの画像が出ている時は反応しない
        if (!GameData.GetInstance().CanTouchFlg || GameObject.Find("EventCanvas/Image").GetComponent<Image>().isActiveAndEnabled) {
            return;
        }
        TouchEventInEventScene();
    }

    /* ボタン押下時のイベント(平面の場所) */
    public void TouchEventInEventScene() {

        if (!GameData.GetInstance().CanPushUIFlg) {
            return;
        }
        MiniGameManager manager = GameObject.Find("Manager").GetComponent<MiniGameManager>();
        // StartEvent runs only when SetEvent accepts this object's name as the event key.
        if (manager.SetEvent(this.transform.name)) {
            manager.StartEvent();
        }
    }

    /* メスを取る */
    public void TouchKey() {

        // The enabled check drops any later press, because the button is disabled below before
        // GetKey runs.
        if (!GameData.GetInstance().CanPushUIFlg || !this.GetComponent<Button>().enabled) {
            return;
        }

        /* 連打防止のためにタッチ不可に設定 */
        this.GetComponent<Button>().enabled = false;
        GameObject.Find("Manager").GetComponent<MiniGameManager>().GetKey();
    }
}
