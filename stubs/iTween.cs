// Stand-in for the iTween plug-in (iTween): ShakePosition really shakes the target's position for the given time, then restores it.
using System;
using System.Collections;
using System.Globalization;
using UnityEngine;

public class iTween : MonoBehaviour {
	Vector3 amount, start;
	float time, elapsed;

	public static Hashtable Hash(params object[] args) {
		Hashtable hash = new Hashtable();
		for (int i = 0; i + 1 < args.Length; i += 2) hash[args[i]] = args[i + 1];
		return hash;
	}

	static float Get(Hashtable args, string key, float defaultValue) {
		return args.ContainsKey(key) ? Convert.ToSingle(args[key], CultureInfo.InvariantCulture) : defaultValue;
	}

	// Reads "x", "y", "z" (amplitudes, default 0) and "time" (default 1).
	public static void ShakePosition(GameObject target, Hashtable args) {
		iTween tween = target.AddComponent<iTween>();
		tween.amount = new Vector3(Get(args, "x", 0), Get(args, "y", 0), Get(args, "z", 0));
		tween.time = Get(args, "time", 1);
		tween.start = target.transform.localPosition;
	}

	void Update() {
		elapsed += Time.deltaTime;
		if (elapsed < time) {
			transform.localPosition = start + new Vector3(UnityEngine.Random.Range(-amount.x, amount.x), UnityEngine.Random.Range(-amount.y, amount.y), UnityEngine.Random.Range(-amount.z, amount.z));
		} else {
			transform.localPosition = start;
			Destroy(this);
		}
	}
}
