/*
 * Finds a named sprite among all sprites loaded from a Resources path and sets it on the target's
 * Image, or returns false.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public static class SetAtlasSprite {

	//アトラスにスプライトがあればImageに設定してtrue
	public static bool SetSprite(GameObject target, string sheet, string spriteName, bool setNativeSize){
		Sprite sprite = Array.Find(Resources.LoadAll<Sprite>(sheet), s => s.name.Equals(spriteName));
		if (null == sprite) {
			return false;
		}
		target.GetComponent<Image>().sprite = sprite;
		return true;
	}
}
