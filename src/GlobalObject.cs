/*
 * Keeps one object alive across scene loads, so a string set just before loading can be read in
 * the next scene; the object is made on the first getInstance call.
 */
using UnityEngine;

/// <summary>
/// シーンをまたいで残るオブジェクト: 次のシーンへ文字列を渡す
/// </summary>
public class GlobalObject : MonoBehaviour {
	private static GlobalObject instance;

	//ロード時に渡された文字列
	public string StringParam = string.Empty;

	public static GlobalObject getInstance(){
		if (instance == null) {
			GameObject obj = new GameObject("GlobalObject");
			DontDestroyOnLoad(obj);
			instance = obj.AddComponent<GlobalObject>();
		}
		return instance;
	}

	//文字列を渡してシーンをロード
	public static void LoadLevelWithString(string scene, string param){
		getInstance().StringParam = param;
		Application.LoadLevel(scene);
	}
}
