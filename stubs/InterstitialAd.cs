// Stand-in for the interstitial ad SDK (AdSdk): shows nothing; the app goes to the background for the ad and comes back, and the ad reports itself closed.
using System;
using UnityEngine;

namespace AdSdk {

	public static class InterstitialAd {
		public static void Show(int index, Action onClosed) {
			Engine.Pause(true);
			Debug.Log("Ad: interstitial " + index + " shown and closed");
			Engine.Pause(false);
			onClosed();
		}
	}
}
