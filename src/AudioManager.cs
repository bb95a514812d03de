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
		public string path;
		public float volume;
		public float startTime;
		public float fadeInTime;
		public float fadeOutTime;
		public bool ownSource;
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
	/// Plays the clip at `path` once (or looped) and returns its length in seconds, 0 when there is
	/// no such clip. It plays on `source` when one is given, else on a new AudioSource of the
	/// manager. With fadeIn the volume rises from 0 over fadeInTime; with fadeOut it falls to 0
	/// over the clip's last fadeOutTime seconds.
	/// </summary>
	public static float Play(string path, SoundType type, float volume = 1, AudioSource source = null, bool loop = false, bool fadeIn = false, bool fadeOut = false, float fadeInTime = 2, float fadeOutTime = 2, float pitch = 1)
	{
		AudioClip clip = Resources.Load<AudioClip>(path);
		if (clip == null)
			return 0;

		Sound sound = Instance.Begin(path, type, clip, volume, source, loop, pitch);
		sound.fadeInTime = fadeIn ? fadeInTime : 0;
		sound.fadeOutTime = fadeOut && !loop ? fadeOutTime : 0;
		Instance.UpdateVolume(sound);
		return clip.length;
	}

	/// <summary>
	/// Plays the clip at `path` looped, its volume rising from 0 to `volume` over fadeTime. When the
	/// same clip already loops as this type it keeps playing (only its volume is set) unless
	/// `restart` is true.
	/// </summary>
	public static void PlayLoop(string path, SoundType type, float volume = 1, bool restart = false, float fadeTime = 0)
	{
		AudioClip clip = Resources.Load<AudioClip>(path);
		if (clip == null)
			return;

		if (!restart)
		{
			foreach (Sound playing in Instance.sounds)
			{
				if (playing.type == type && playing.path == path && playing.source.loop)
				{
					playing.volume = volume;
					Instance.UpdateVolume(playing);
					return;
				}
			}
		}

		Sound sound = Instance.Begin(path, type, clip, volume, null, true, 1);
		sound.fadeInTime = fadeTime;
		Instance.UpdateVolume(sound);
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

	Sound Begin(string path, SoundType type, AudioClip clip, float volume, AudioSource source, bool loop, float pitch)
	{
		Sound sound = new Sound();
		sound.ownSource = source == null;
		sound.source = source != null ? source : gameObject.AddComponent<AudioSource>();
		sound.type = type;
		sound.path = path;
		sound.volume = volume;
		sound.startTime = Time.time;
		sound.source.playOnAwake = false;
		sound.source.clip = clip;
		sound.source.loop = loop;
		sound.source.pitch = pitch;
		sound.source.Play();
		sounds.Add(sound);
		return sound;
	}

	void Update()
	{
		for (int i = sounds.Count - 1; i >= 0; i--)
		{
			Sound sound = sounds[i];
			if (sound.source == null || !sound.source.isPlaying)
				Remove(sound);
			else
				UpdateVolume(sound);
		}
	}

	void UpdateVolume(Sound sound)
	{
		float factor = 1;
		if (sound.fadeInTime > 0)
			factor = Mathf.Clamp01((Time.time - sound.startTime) / sound.fadeInTime);
		if (sound.fadeOutTime > 0)
		{
			float left = (sound.source.clip.length - sound.source.time * Mathf.Abs(sound.source.pitch)) / Mathf.Abs(sound.source.pitch);
			factor = Mathf.Min(factor, Mathf.Clamp01(left / sound.fadeOutTime));
		}
		sound.source.volume = sound.volume * factor;
	}

	void Remove(Sound sound)
	{
		sounds.Remove(sound);
		if (sound.source == null)
			return;
		sound.source.Stop();
		if (sound.ownSource)
			Destroy(sound.source);
	}
}
