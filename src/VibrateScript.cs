using UnityEngine;

/// <summary>
/// 長さを指定したバイブレーション
/// </summary>
public static class VibrateScript {

	public static void vibrate(long ms){
		#if UNITY_ANDROID
		AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
		AndroidJavaObject vibrator = activity.Call<AndroidJavaObject>("getSystemService", "vibrator");
		vibrator.Call("vibrate", ms);
		#endif
	}
}
