// The host's part of the game: the typed commands that stand for the player's taps, button presses,
// waiting, the app going to the background and back, and a look at what is on screen.
using System;
using System.Globalization;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public static class Host {

	// Runs one command, then one frame. Returns false for quit.
	public static bool Run(string line) {
		string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0) {
			return true;
		}
		string command = words[0];
		if (command == "quit") {
			return false;
		}
		if (command == "tap" || command == "send" || command == "see") {
			GameObject target = words.Length > 1 ? GameObject.Find(words[1]) : null;
			if (null == target) {
				Console.WriteLine("(no active object " + (words.Length > 1 ? words[1] : "") + ")");
			} else if (command == "tap") {
				if (!Engine.Tap(target)) {
					Console.WriteLine("(nothing to tap)");
				}
			} else if (command == "see") {
				Engine.See(target);
			} else if (words.Length > 3) {
				target.SendMessage(words[2], words[3]);
			} else if (words.Length > 2) {
				target.SendMessage(words[2]);
			}
		} else if (command == "wait" && words.Length > 1) {
			Engine.Wait(float.Parse(words[1], CultureInfo.InvariantCulture));
		} else if (command == "pause" || command == "resume") {
			Engine.Pause(command == "pause");
		} else if (command == "look") {
			foreach (GameObject root in Engine.Roots) {
				Look(root, string.Empty);
			}
		} else {
			Console.WriteLine("commands: tap PATH | send PATH METHOD [ARG] | wait SECONDS | pause | resume | see PATH | look | quit");
		}
		Engine.RunFrame();
		return true;
	}

	// One line per active object, depth first: its path, an enabled Text's "text", an enabled Image's
	// [sprite], (off) for a Button that is not interactable.
	static void Look(GameObject go, string parentPath) {
		if (!go.activeSelf) {
			return;
		}
		string path = parentPath + go.name;
		StringBuilder line = new StringBuilder(path);
		Text text = go.GetComponent<Text>();
		if (null != text && text.enabled) {
			line.Append(" \"").Append(text.text).Append('"');
		}
		Image image = go.GetComponent<Image>();
		if (null != image && image.enabled) {
			line.Append(" [").Append(null != image.sprite ? image.sprite.name : string.Empty).Append(']');
		}
		Button button = go.GetComponent<Button>();
		if (null != button && (!button.interactable || !button.enabled)) {
			line.Append(" (off)");
		}
		Console.WriteLine(line);
		for (int i = 0; i < go.transform.childCount; i++) {
			Look(go.transform.GetChild(i).gameObject, path + "/");
		}
	}
}
