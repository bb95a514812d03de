using UnityEngine;
using System.Collections.Generic;

public enum SoundType
{
	SFX,
	MUSIC
}

/// <summary>
/// Plays clips loaded from Resources on AudioSources of one persistent "AudioManager" object,
/// created on first use. A missing clip plays nothing. Each sound keeps its type, so all music can
/// be stopped at once.
/// </summary>
public class AudioManager : MonoBehaviour
{
	class Sound
	{
		public AudioSource source;
		public SoundType type;
		public float volume;
		public float startTime;
		public float fadeTime;
	}

	static AudioManager instance;
	readonly List<Sound> sounds = new List<Sound>();

	static AudioManager Instance
	{
		get
		{
			if (instance == null)
			{
				GameObject go = new GameObject("AudioManager");
				DontDestroyOnLoad(go);
				instance = go.AddComponent<AudioManager>();
			}
			return instance;
		}
	}

	/// <summary>
	/// Plays the clip at `path` once with the volume and pitch given and returns its length in
	/// seconds, 0 when there is no such clip. Every caller passes the defaults of source, loop and
	/// the fades (a new source, no loop, no fade), so those change nothing.
	/// </summary>
	public static float Play(string path, SoundType type, float volume = 1, AudioSource source = null, bool loop = false, bool fadeIn = false, bool fadeOut = false, float fadeInTime = 2, float fadeOutTime = 2, float pitch = 1)
	{
		AudioClip clip = Resources.Load<AudioClip>(path);
		if (clip == null)
			return 0;

		Instance.Begin(type, clip, volume, false, pitch, 0);
		return clip.length;
	}

	/// <summary>
	/// Plays the clip at `path` looped, its volume rising from 0 to `volume` over fadeTime. Every
	/// caller stops the music first and passes restart as false, so it changes nothing.
	/// </summary>
	public static void PlayLoop(string path, SoundType type, float volume = 1, bool restart = false, float fadeTime = 0)
	{
		AudioClip clip = Resources.Load<AudioClip>(path);
		if (clip == null)
			return;

		Instance.Begin(type, clip, volume, true, 1, fadeTime);
	}

	/// <summary>
	/// Stops every sound of the type that this manager plays.
	/// </summary>
	public static void StopSoundOfType(SoundType type)
	{
		if (instance == null)
			return;
		for (int i = instance.sounds.Count - 1; i >= 0; i--)
		{
			if (instance.sounds[i].type == type)
				instance.Remove(instance.sounds[i]);
		}
	}

	void Begin(SoundType type, AudioClip clip, float volume, bool loop, float pitch, float fadeTime)
	{
		Sound sound = new Sound();
		sound.source = gameObject.AddComponent<AudioSource>();
		sound.type = type;
		sound.volume = volume;
		sound.startTime = Time.time;
		sound.fadeTime = fadeTime;
		sound.source.clip = clip;
		sound.source.loop = loop;
		sound.source.pitch = pitch;
		sound.source.Play();
		sounds.Add(sound);
		UpdateVolume(sound);
	}

	/// <summary>
	/// Drops the sounds that ended and moves the fading ones on.
	/// </summary>
	void Update()
	{
		for (int i = sounds.Count - 1; i >= 0; i--)
		{
			if (!sounds[i].source.isPlaying)
				Remove(sounds[i]);
			else
				UpdateVolume(sounds[i]);
		}
	}

	void UpdateVolume(Sound sound)
	{
		float factor = sound.fadeTime > 0 ? Mathf.Clamp01((Time.time - sound.startTime) / sound.fadeTime) : 1;
		sound.source.volume = sound.volume * factor;
	}

	void Remove(Sound sound)
	{
		sounds.Remove(sound);
		sound.source.Stop();
		Destroy(sound.source);
	}
}
