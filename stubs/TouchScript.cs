// Stand-in for the TouchScript plug-in (TouchScript.Gestures): a tap gesture that the host raises with Engine.Tap.
using System;
using UnityEngine;

namespace TouchScript.Gestures {

	public class TapGesture : MonoBehaviour {
		public event EventHandler<EventArgs> Tapped;

		internal void Raise() { Tapped?.Invoke(this, EventArgs.Empty); }
	}
}
