/*
 * Shows the current magatama total and, through UniRx polling, rewrites it whenever GetAllMagatama
 * changes, until this object is destroyed.
 */
using UnityEngine;
using UnityEngine.UI;

using UniRx;

public class MagatamaScript : MonoBehaviour {
	//勾玉テキスト
	[SerializeField] private GameObject Text;

	// Use this for initialization
	void Start () {
		//最初の自分の所持数
		Text.GetComponent<Text>().text = GameData.GetInstance().GetAllMagatama().ToString();
		//所持数の変更時の処理
		GameData.GetInstance().ObserveEveryValueChanged(x => x.GetAllMagatama())
			.Subscribe(_ =>
			   {
					Text.GetComponent<Text>().text = GameData.GetInstance().GetAllMagatama().ToString();
				}
			).AddTo(this);
	}
}
