/*
 * Plays clips loaded from Resources/Sound on one object that survives scene loads, with separate
 * AudioSources for one-shot effects, looping BGM and looping environmental sound. The instance and
 * its three sources are made together on the first GetInstance call.
 */
using UnityEngine;

/// <summary>
/// シーンをまたいで残るサウンド: 効果音(1回)、BGM(ループ)、環境音(ループ)の3チャンネル
/// </summary>
public class SoundController : MonoBehaviour {
	private static SoundController instance;

	private AudioSource se;
	private AudioSource bgm;
	private AudioSource environmental;

	//今流している環境音
	private string environmentalName = string.Empty;

	public static SoundController GetInstance(){
		if (instance == null) {
			GameObject obj = new GameObject("SoundController");
			DontDestroyOnLoad(obj);
			instance = obj.AddComponent<SoundController>();
			instance.se = obj.AddComponent<AudioSource>();
			instance.bgm = obj.AddComponent<AudioSource>();
			instance.bgm.loop = true;
			instance.environmental = obj.AddComponent<AudioSource>();
			instance.environmental.loop = true;
		}
		return instance;
	}

	public void PlaySE(string se_name, float volume){
		PlaySEWithVolume(se_name, volume);
	}

	public void PlaySEWithVolume(string se_name, float volume){
		se.PlayOneShot(LoadClip(se_name), volume);
	}

	public void StopSE(){
		se.Stop();
	}

	public void PlayBGMWithVolume(string bgm_name, float volume){
		bgm.clip = LoadClip(bgm_name);
		bgm.volume = volume;
		bgm.Play();
	}

	public void StopBGM(){
		bgm.Stop();
	}

	//同じ環境音が流れていたら最初からにはしない
	public void PlayEnvironmentalBGM(string bgm_name, float volume){
		// Volume is set before the same-name check, so a repeated call changes the volume of the
		// running clip without restarting it.
		environmental.volume = volume;
		if (bgm_name.Equals(environmentalName) && environmental.isPlaying) {
			return;
		}
		environmentalName = bgm_name;
		environmental.clip = LoadClip(bgm_name);
		environmental.Play();
	}

	public void StopEnvironmentalBGM(){
		environmental.Stop();
	}

	public void ResetEnvironmentalBGM(){
		// Clearing the name makes the next PlayEnvironmentalBGM reload and restart the clip, even
		// when it has the same name.
		environmentalName = string.Empty;
	}

	private AudioClip LoadClip(string clip_name){
		return Resources.Load<AudioClip>("Sound/" + clip_name);
	}
}
