using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Adds frame time to PlayTime while not stopped and shows it as mm:ss. For example, 125.7 s shows
/// as "02:05".
/// </summary>
public class MiniGameTimerManager : MonoBehaviour {

    public bool isStop;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {

        if(isStop)
        {
            return;
        }



        GameData.GetInstance().PlayTime += Time.deltaTime;

        int min = (int)(GameData.GetInstance().PlayTime / 60);
        float sec = GameData.GetInstance().PlayTime - (min * 60);
        GetComponent<Text>().text = min.ToString("00") + ":" + ((int)sec).ToString("00");       // 2桁で0で埋める

    }
}
