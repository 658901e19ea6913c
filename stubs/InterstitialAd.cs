// Stand-in for the interstitial ad SDK (AdSdk): shows nothing and reports the ad closed at once.
using System;
using UnityEngine;

namespace AdSdk {

	public static class InterstitialAd {
		public static void Show(int index, Action onClosed) {
			Debug.Log("Ad: interstitial " + index + " shown and closed");
			onClosed();
		}
	}
}
