// Stand-in for the Android native plug-in (Play Games sign-in and achievements, local notifications): starts signed out, prints each call.
using UnityEngine;

public class SA_Singleton<T> where T : class, new() {
	static T _instance;

	static SA_Singleton() { Engine.resetters.Add(() => _instance = null); }

	public static T Instance { get { return _instance ?? (_instance = new T()); } }
	public static T instance { get { return Instance; } }
}

public enum GPConnectionState { STATE_UNCONFIGURED, STATE_DISCONNECTED, STATE_CONNECTING, STATE_CONNECTED }

public class GooglePlayConnection {
	public static GPConnectionState State { get; internal set; } = GPConnectionState.STATE_DISCONNECTED;

	// Signed in?
	public static bool CheckState() { return State == GPConnectionState.STATE_CONNECTED; }

	public void Connect() {
		State = GPConnectionState.STATE_CONNECTED;
		Debug.Log("Play Games: signed in");
	}
}

public class GooglePlayManager {
	/// <summary>
	/// Only logs in this stub; nothing is unlocked on Google Play.
	/// </summary>
	public void UnlockAchievementById(string achievementId) { Debug.Log("Play Games: achievement unlocked " + achievementId); }
	public void ShowAchievementsUI() { Debug.Log("Play Games: achievements shown"); }
}

public class AndroidNotificationManager {
	/// <summary>
	/// Only logs in this stub; no notification is scheduled or shown.
	/// </summary>
	public void ScheduleLocalNotification(AndroidNotificationBuilder builder) {
		Debug.Log("Notification: scheduled " + builder.id + " \"" + builder.title + "\" in " + builder.time + " s");
	}

	public void CancelLocalNotification(int id, bool clearFromTray) { Debug.Log("Notification: cancelled " + id); }
}

public class AndroidNotificationBuilder {
	internal readonly int id, time;
	internal readonly string title, message;
	internal string iconName;
	internal bool vibration;

	public AndroidNotificationBuilder(int id, string title, string message, int time) {
		this.id = id;
		this.title = title;
		this.message = message;
		this.time = time;
	}

	public void SetIconName(string iconName) { this.iconName = iconName; }
	public void SetVibration(bool vibration) { this.vibration = vibration; }
}
