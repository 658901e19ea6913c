// Stand-in for the Google Analytics plug-in (GoogleAnalyticsV4 and its hit builders): each hit prints one line.
using UnityEngine;

public class GoogleAnalyticsV4 : MonoBehaviour {
	/// <summary>
	/// Hits are only printed in this stub; nothing is sent to Google Analytics.
	/// </summary>
	public void LogScreen(AppViewHitBuilder builder) { Debug.Log("Analytics: screen " + builder.screenName); }

	public void LogEvent(EventHitBuilder builder) {
		Debug.Log("Analytics: event " + builder.category + "/" + builder.action + "/" + builder.label + "/" + builder.value);
	}
}

public class AppViewHitBuilder {
	internal string screenName;

	public AppViewHitBuilder SetScreenName(string screenName) {
		this.screenName = screenName;
		return this;
	}
}

public class EventHitBuilder {
	internal string category, action, label;
	internal long value;

	public EventHitBuilder SetEventCategory(string eventCategory) {
		category = eventCategory;
		return this;
	}

	public EventHitBuilder SetEventAction(string eventAction) {
		action = eventAction;
		return this;
	}

	public EventHitBuilder SetEventLabel(string eventLabel) {
		label = eventLabel;
		return this;
	}

	public EventHitBuilder SetEventValue(long eventValue) {
		value = eventValue;
		return this;
	}
}
