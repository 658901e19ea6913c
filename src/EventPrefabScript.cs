using UnityEngine;

/// <summary>
/// イベントで出すPrefab: イベント終了時に消える
/// </summary>
public class EventPrefabScript : MonoBehaviour {

	public void EndEventInDestoryPrefabOnly(){
		Destroy(this.gameObject);
	}
}
