/*
 * Makes a scene object into a touch target that starts a scripted event named after the object
 * itself. Each time the object is enabled it subscribes to taps and turns its BoxCollider,
 * GraphicCast child or Button on or off. This choice depends on the scene lists and flags read
 * from GameData, and the target can also be turned off after canTouchSec seconds. TouchEvent
 * checks a series of conditions in order: the UI flag, the touch flag, the full-screen image, the
 * blocking flag, the scene, and the required tap count. The other public handlers skip most of
 * these checks. Every handler that starts an event calls SetEvent with the object's name and then
 * StartEvent on the EventController of the object named "Manager", except TouchEventCanMulti,
 * which leaves out StartEvent for names starting with "TEXT_".
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using TouchScript.Gestures;
using UniRx;

/// <summary>
/// イベントスクリプト
/// </summary>
public class EventView : MonoBehaviour {

    /* タッチ禁止アニメーションを追加する場合は、可能な秒数を入れる */
    public int canTouchSec;

    /// <summary>
    /// Number of taps counted against the required tap count. Nothing in this class resets it, so
    /// it only goes up while the component exists.
    /// </summary>
    private int touch_count;

    private void OnEnable() {

        if (null != this.GetComponent<TapGesture>()) {
            // TouchEvent is subscribed only when a TapGesture is present.
            this.GetComponent<TapGesture>().Tapped += TouchEvent;
        }

        /* シーンの情報を判断してトリガーをON/OFF */
        if (SetTouchInScene()) {
            // The flag rules run only when the scene check returns true, so they cannot turn back
            // on a target the scene check has turned off.
            SetTouchInFlg();
        }        

        /* タッチ禁止アニメーション有の場合 */
        if (0 != canTouchSec) {
            // After canTouchSec seconds the target is turned off through NotTouchSet. AddTo ties
            // the timer to this object, so it is dropped if the object is destroyed first.
            Observable.Timer(TimeSpan.FromSeconds(canTouchSec))
                .Subscribe(_ => {
                    NotTouchSet();
                }).AddTo(this);
        }
    }

    /* シーンの情報を判断してトリガーをON/OFF */
    private bool SetTouchInScene() {

        /* 配置シーンの判断 */
        String[] scene = GameData.GetInstance().GetEventScene(this.transform.name);
        // A null list, or one whose first entry is empty, means the object has no scene limit: it
        // returns true and changes no components. Otherwise the target is turned on only if the
        // current SceneString matches an entry. For example, with the list {"SCENE_LOBBY"} and
        // SceneString "SCENE_LOBBY", the target is turned on and the method returns true.
        if (scene != null && String.Empty != scene[0]) {

            Boolean flg = false;

            for (int i = 0; i < scene.Length; i++) {
                if (GameData.GetInstance().SceneString.Equals(scene[i])) {
                    flg = true;
                }
            }

            if (flg) {
                // Only one kind of target is changed, in this order: BoxCollider, then GraphicCast
                // child, then Button.
                if (null != this.GetComponent<BoxCollider>()) {
                    this.GetComponent<BoxCollider>().enabled = true;
                } else if (null != this.transform.FindChild("GraphicCast")) {
                    this.transform.FindChild("GraphicCast").GetComponent<GraphicCast>().enabled = true;
                } else if (null != this.GetComponent<Button>()) {
                    this.GetComponent<Button>().interactable = true;
                    this.GetComponent<Button>().enabled = true;
                }
            } else {
                if (null != this.GetComponent<BoxCollider>()) {
                    this.GetComponent<BoxCollider>().enabled = false;
                } else if (null != this.transform.FindChild("GraphicCast")) {
                    this.transform.FindChild("GraphicCast").GetComponent<GraphicCast>().enabled = false;
                } else if (null != this.GetComponent<Button>()) {
                    this.GetComponent<Button>().interactable = false;
                    this.GetComponent<Button>().enabled = false;
                }
            }

            if (flg) {
                return true;
            } else {
                return false;
            }


        } else {
            return true;
        }
    }

    /* フラグによって、アイテムまたはフラグが立っているなら当たり判定をOFFに      */
    private void SetTouchInFlg() {

        /* オブジェクト表示判断用フラグ */
        /* アイテムまたはフラグの有無によってトリガー制御 */
        String item = GameData.GetInstance().GetStartEventNotFlg(this.transform.name);
        // Rule one: when this object's blocking flag is set, the target is turned off; otherwise
        // it is turned on. Rule two below runs afterwards, so when both keys are set, rule two
        // decides. For example, an unset blocking flag turns the target on, and then an unset
        // start flag turns it off again.
        if (item != null && String.Empty != item) {

            if (GameData.GetInstance().GetEventFlg(item)) {

                /* 有なら表示しない(トリガーOFF) */
                if (null != this.GetComponent<BoxCollider>()) {
                    this.GetComponent<BoxCollider>().enabled = false;
                } else if (null != this.transform.FindChild("GraphicCast")) {
                    this.transform.FindChild("GraphicCast").GetComponent<GraphicCast>().enabled = false;
                } else if (null != this.GetComponent<Button>()) {
                    this.GetComponent<Button>().interactable = false;
                    this.GetComponent<Button>().enabled = false;
                }

            } else {

                /* 無なら表示する(トリガーON) */
                if (null != this.GetComponent<BoxCollider>()) {
                    this.GetComponent<BoxCollider>().enabled = true;
                } else if (null != this.transform.FindChild("GraphicCast")) {
                    this.transform.FindChild("GraphicCast").GetComponent<GraphicCast>().enabled = true;
                } else if (null != this.GetComponent<Button>()) {
                    this.GetComponent<Button>().interactable = true;
                    this.GetComponent<Button>().enabled = true;
                }
            }
        }

        /* オブジェクト表示判断用フラグ */
        /* アイテムまたはフラグの有無によってトリガー制御 */
        String item_start = GameData.GetInstance().GetStartEventFlg(this.transform.name);
        if (item_start != null && String.Empty != item_start) {

            if (GameData.GetInstance().GetEventFlg(item_start)) {

                /* 有なら表示する(トリガーON) */
                if (null != this.GetComponent<BoxCollider>()) {
                    this.GetComponent<BoxCollider>().enabled = true;
                } else if (null != this.transform.FindChild("GraphicCast")) {
                    this.transform.FindChild("GraphicCast").GetComponent<GraphicCast>().enabled = true;
                } else if (null != this.GetComponent<Button>()) {
                    this.GetComponent<Button>().interactable = true;
                    this.GetComponent<Button>().enabled = true;
                }
            } else {

                /* 無なら表示しない(トリガーOFF) */
                if (null != this.GetComponent<BoxCollider>()) {
                    this.GetComponent<BoxCollider>().enabled = false;
                } else if (null != this.transform.FindChild("GraphicCast")) {
                    this.transform.FindChild("GraphicCast").GetComponent<GraphicCast>().enabled = false;
                } else if (null != this.GetComponent<Button>()) {
                    this.GetComponent<Button>().interactable = false;
                    this.GetComponent<Button>().enabled = false;
                }

            }
        }
    }

    /* タッチ時のイベント */
    public void TouchEvent(object sender, EventArgs e) {

        // Taps are ignored while UI presses are blocked. While the touch flag is off, they are
        // ignored without any further checks.
        if (!GameData.GetInstance().CanPushUIFlg) {
            return;
        }

        if (GameData.GetInstance().CanTouchFlg) {

            // Taps are ignored while the full-screen image is showing.
            if (GameObject.Find("FullImgCanvas/Image").GetComponent<Image>().isActiveAndEnabled) {
                return;
            }

            Debug.Log("TouchEvent:" + this.transform.name);

            /* 宝箱などにタッチして条件が満たされているようなら反応しない */
            if (GameData.GetInstance().GetStartEventNotFlg(this.transform.name) != String.Empty) {
                if (GameData.GetInstance().GetStartEventNotFlg(this.transform.name).Contains("item_")) {
                    if (GameData.GetInstance().GetItem(GameData.GetInstance().GetStartEventNotFlg(this.transform.name))) {
                        return;
                    } 
                } else if (GameData.GetInstance().GetStartEventNotFlg(this.transform.name).Contains("FLG_")) {
                    if (GameData.GetInstance().GetEventFlg(GameData.GetInstance().GetStartEventNotFlg(this.transform.name))) {
                        return;
                    }
                }
                
            }

            /* 配置シーンの判断 */
            String[] scene = GameData.GetInstance().GetEventScene(this.transform.name);
            // The same scene test as SetTouchInScene, but a tap outside the listed scenes is
            // simply ignored and no component is changed.
            if (scene != null && String.Empty != scene[0]) {

                Boolean flg = false;

                for (int i = 0; i < scene.Length; i++) {
                    if (GameData.GetInstance().SceneString.Equals(scene[i])) {
                        flg = true;
                    }
                }

                if (!flg) {
                    return;
                }

            }

            /* 回数指定によるイベント開始 */ 
            int event_count = GameData.GetInstance().GetEventTouchCount(this.transform.name);
            // A count of 0 starts the event on the first tap. With a count of 3, taps 1 and 2 only
            // vibrate (if vibration is on) and return, and tap 3 starts the event. Taps after that
            // also start it at once, because touch_count keeps rising.
            if (0 != event_count) {
                this.touch_count++;
                if (this.touch_count < event_count) {
                    if (GameData.GetInstance().IsVIBRATE) {
                        Handheld.Vibrate();
                        VibrateScript.vibrate(1);
                    }
                    return;
                }
            }

            Debug.Log("EVENT:" + this.transform.name);

            /* イベント開始 */
            if (this.transform.name.StartsWith("MAGATAMA_")) {

                /* 連打防止のためにタッチ不可に設定 */
                this.GetComponent<TapGesture>().Tapped -= TouchEvent;

                // The pickup effect is placed at this object's world position. The flag named
                // after the object is then set, and the event is started with true as SetEvent's
                // second argument.
                GameObject BLACK = (GameObject)Instantiate(Resources.Load("Prefab/GET_MAGATAMA_3D"), Vector3.zero, Quaternion.identity);
                BLACK.transform.position = new Vector3(this.transform.position.x, this.transform.position.y, this.transform.position.z);
                
                GameData.GetInstance().SetEventFlg(this.transform.name);
                GameObject.Find("Manager").GetComponent<EventController>().SetEvent(this.transform.name, true);
                GameObject.Find("Manager").GetComponent<EventController>().StartEvent();

            } else {
                GameObject.Find("Manager").GetComponent<EventController>().SetEvent(this.transform.name, false);
                GameObject.Find("Manager").GetComponent<EventController>().StartEvent();
            }
        }
    }

    /* タッチ時のイベント_EventScene */
    public void TouchEventInEventScene() {

        // The GraphicCast, or else the Button and its Image, is turned off before the event
        // starts, so a second tap cannot start it again. A BoxCollider is left as it is.
        if (!GameData.GetInstance().CanPushUIFlg) {
            return;
        }

        /* 連打防止のためにタッチ不可に設定 */
        if (null != this.transform.FindChild("GraphicCast")) {
            this.transform.FindChild("GraphicCast").GetComponent<GraphicCast>().enabled = false;
        } else if (null != this.GetComponent<Button>()) {
            this.GetComponent<Button>().enabled = false;
            if(null != this.GetComponent<Image>()) {
                this.GetComponent<Image>().enabled = false;
            }
        }
        
        GameObject.Find("Manager").GetComponent<EventController>().SetEvent(this.transform.name, false);
        GameObject.Find("Manager").GetComponent<EventController>().StartEvent();
    }

    /* タッチ時のイベント_EventScene */
    public void TouchEventAndDestoryInEventScene() {
        // Destroy takes effect later in the frame, after the event has already been given this
        // object's name.
        if (!GameData.GetInstance().CanPushUIFlg) {
            return;
        }

        GameObject.Find("Manager").GetComponent<EventController>().SetEvent(this.transform.name, false);
        GameObject.Find("Manager").GetComponent<EventController>().StartEvent();
        UnityEngine.Object.Destroy(this.gameObject);
    }

    /* タッチ時のイベント_EventScene_OKいるときのみ */
    public void TouchEventInEventSceneAtTouchOK() {
        // Unlike TouchEventInEventScene, this turns off no touch target, so each accepted tap
        // starts the event again.
        if (!GameData.GetInstance().CanPushUIFlg) {
            return;
        }
        GameObject.Find("Manager").GetComponent<EventController>().SetEvent(this.transform.name, false);
        GameObject.Find("Manager").GetComponent<EventController>().StartEvent();
    }

    /* タッチ時のイベント */
    public void TouchEventCanMulti() {

        // Nothing is turned off, so this can fire any number of times. Names starting with "TEXT_"
        // are only registered through SetEvent, without StartEvent.
        if(!GameData.GetInstance().CanPushUIFlg) {
            return;
        }
        GameObject.Find("Manager").GetComponent<EventController>().SetEvent(this.transform.name, false);
        if (!this.transform.name.StartsWith("TEXT_")) {
            GameObject.Find("Manager").GetComponent<EventController>().StartEvent();
        }       
    }

    /// <summary>
    /// Turns off only a GraphicCast child or a Button, and the Button's interactable setting is
    /// left unchanged. A BoxCollider stays on.
    /// </summary>
    private void NotTouchSet() {

        if (null != this.transform.FindChild("GraphicCast")) {
            this.transform.FindChild("GraphicCast").GetComponent<GraphicCast>().enabled = false;
        } else if (null != this.GetComponent<Button>()) {
            this.GetComponent<Button>().enabled = false;
        }
    }

    public void TouchMagatama() {

        // The flag named after the object is set on the first accepted touch, so each item of this
        // kind can be collected only once.
        if (GameData.GetInstance().GetEventFlg(this.transform.name)) {
            return;
        }

        if (null != this.transform.FindChild("GraphicCast")) {
            this.transform.FindChild("GraphicCast").GetComponent<GraphicCast>().enabled = false;
        } else if (null != this.GetComponent<Button>()) {
            this.GetComponent<Button>().enabled = false;
        }

        GameObject Manager = (GameObject)Instantiate(Resources.Load("Prefab/GET_MAGATAMA"), Vector3.zero, Quaternion.identity);
        // The effect is made a child of this object and keeps its local coordinates, so it appears
        // on the object itself.
        Manager.transform.SetParent(transform, false);

        GameData.GetInstance().SetEventFlg(this.transform.name);
        GameObject.Find("Manager").GetComponent<EventController>().SetEvent(this.transform.name, false);
        GameObject.Find("Manager").GetComponent<EventController>().StartEvent();

    }
}
