/*
 * When a camera first sees this object while the bed-ghost flag is set and its end flag is not,
 * starts the event named after this object. It then removes View/Lamp and destroys itself, so the
 * event cannot fire again from here.
 */
using UnityEngine;

public class OpeRoomGhostView : MonoBehaviour {

    //画面に写っている時呼ばれます
    void OnBecameVisible() {
        Debug.Log("OnBecameVisible");
        //ベッドに入った
        //ランプを消しました
        if (GameData.GetInstance().GetEventFlg("FLG_OPE_ROOM_BED_GHOST")
            && !GameData.GetInstance().GetEventFlg("FLG_OPE_ROOM_BED_GHOST_END")) {
            //イベントを登録
            GameObject.Find("Manager").GetComponent<EventController>().SetEvent(this.transform.name, false);
            //イベント開始
            GameObject.Find("Manager").GetComponent<EventController>().StartEvent();
            //ランプを削除
            Destroy(GameObject.Find("View/Lamp"));
            //オブジェクトを削除
            Destroy(this.gameObject);
        }
    }
}
