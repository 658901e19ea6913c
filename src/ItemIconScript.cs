/*
 * Greys the tapped icon and hands its object name, which is the item key, to the ItemScript on its
 * parent's parent.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// アイテム一覧のアイコン(名前はアイテムのキー)
/// </summary>
public class ItemIconScript : MonoBehaviour {

	//アイコンを選択
	public void PushItemIcon(){
		GetComponent<Image>().color = new Color(0.5f, 0.5f, 0.5f, 1f);
		this.transform.parent.parent.GetComponent<ItemScript>().SelectItem(this.transform.name);
	}

	public void DestroyIcon(){
		Destroy(this.gameObject);
	}
}
