using UnityEngine;

/// <summary>
/// 目隠し(御手洗のサプライズ): アニメーションが終わるとメールと同じ DestroyObject で消え、タッチとUIを戻す
/// </summary>
public class BlindfoldScript : MailScript {

	// Use this for initialization
	void Start () {
		//Anim_blindfoldという名前のアニメーションを最初から再生！
		GetComponent<Animator>().Play("Anim_blindfold", 0, 0f);
	}
}
