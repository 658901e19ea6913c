/*
 * Counts real time toward free magatama recovery in GameData and saves the pause time when the app
 * goes to the background. CalculateRocoveryTime adds the time away to the counter, grants whole
 * periods and keeps the remainder.
 */
using UnityEngine;
using System;

/// <summary>
/// 無料の勾玉の回復: RECOVERY_SEC ごとに1つ、MAX_FREE_MAGATAMA まで。一時停止中の分は再開時に足す
/// </summary>
public class TimerController : MonoBehaviour {
	//勾玉が1つ回復する秒数
	public const int RECOVERY_SEC = 300;
	//無料の勾玉の上限
	public const int MAX_FREE_MAGATAMA = 5;
	//一時停止した時刻のキー
	private const string PAUSE_TIME_KEY = "MagatamaPauseTime";

	public bool isCalculate = true;

	// Update is called once per frame
	void Update () {
		if (!isCalculate) {
			return;
		}
		//次の回復までに数えた秒数はGameDataに残す(ルームの移動で0に戻らないように)
		GameData data = GameData.GetInstance();
		data.RecoveryCount += Time.deltaTime;
		if (RECOVERY_SEC <= data.RecoveryCount) {
			// Subtracting keeps the overshoot: 299.9 plus a 0.2 frame gives 300.1, which grants
			// one magatama and carries 0.1 over.
			data.RecoveryCount -= RECOVERY_SEC;
			data.RecoverFreeMagatama(1);
		}
	}

	//一時停止した時刻を残す
	void OnApplicationPause(bool pauseStatus){
		if (pauseStatus) {
			PlayerPrefs.SetString(PAUSE_TIME_KEY, DateTime.Now.Ticks.ToString());
			PlayerPrefs.Save();
		}
	}

	//一時停止中に回復した分を足す
	public void CalculateRocoveryTime(){
		double sec = GameData.GetInstance().RecoveryCount;
		if (PlayerPrefs.HasKey(PAUSE_TIME_KEY)) {
			sec += (DateTime.Now - new DateTime(long.Parse(PlayerPrefs.GetString(PAUSE_TIME_KEY)))).TotalSeconds;
			PlayerPrefs.DeleteKey(PAUSE_TIME_KEY);
		}
		// With 120 seconds counted and 1000 seconds away, sec is 1120, so recovery is 3 and 220
		// seconds carry over.
		int recovery = (int)(sec / RECOVERY_SEC);
		GameData.GetInstance().RecoverFreeMagatama(recovery);
		GameData.GetInstance().RecoveryCount = (float)(sec - recovery * RECOVERY_SEC);
		isCalculate = true;
	}
}
