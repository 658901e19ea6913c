/*
 * Extension that sets a Transform's local x and y, keeping its local z.
 */
using UnityEngine;

public static class TransformExtension {

	//zはそのままでx, yを設定
	public static void SetLocalPosition(this Transform transform, float x, float y){
		transform.localPosition = new Vector3(x, y, transform.localPosition.z);
	}
}
