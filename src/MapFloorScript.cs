/*
 * Forwards floor button presses to the parent's MapScript, or to its MiniGameMapScript when the
 * parent has no MapScript.
 */
using UnityEngine;

public class MapFloorScript : MonoBehaviour {

	//場所の移動ポップアップが出現する
	public void PushFloorButton(string place_name){
		//MapScriptがMapのペアレントでついていたら
		if (null != this.transform.parent.GetComponent<MapScript> ()) {
			//場所を移動する
			this.transform.parent.GetComponent<MapScript> ().MovePlace (place_name);
		} else {
			this.transform.parent.GetComponent<MiniGameMapScript> ().MovePlace (place_name);
		}
	}
}
