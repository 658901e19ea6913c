using UnityEngine;

public class ExitScript : MonoBehaviour {

    public void OnNo()
    {
        //タイマー進める
        GameObject.Find("Canvas/Base/Text").GetComponent<MiniGameTimerManager>().isStop = false;

        GameObject.Find("Canvas").GetComponent<MiniGameUIManager>().ClosePopup();
    }

    /// <summary>
    /// Yes leaves the mini game by loading the Black scene with an empty parameter.
    /// </summary>
    public void OnYes()
    {
		GlobalObject.LoadLevelWithString("Black", string.Empty);
    }

    /// <summary>
    /// Retry starts a fresh round: the Black scene goes on to the mini game with "minigame".
    /// </summary>
    public void OnRetry()
    {
        GameData.GetInstance().SetMiniGameInitData();
        GlobalObject.LoadLevelWithString("Black", "minigame");
    }

	public void PlaySE(string se_name)
	{
		SoundController.GetInstance().PlaySEWithVolume(se_name, 1.0f);
	}
}
