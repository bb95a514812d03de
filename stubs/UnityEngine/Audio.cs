// Stand-in for the Unity engine: AudioClip and AudioSource. No sound is output. An AudioSource counts as playing
// from Play until its clip's length has passed in game time (for ever when it loops), unless paused or stopped.
namespace UnityEngine
{
	public class AudioClip : Object
	{
		public float length { get { return frequency > 0 ? (float)samples / frequency : 0; } }
		public int samples { get; private set; }
		public int frequency { get; private set; }
	}

	public class AudioSource : Behaviour
	{
		bool started, paused;
		float startTime, pausedAt;

		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1;
		public float pitch { get; set; } = 1;
		public bool loop { get; set; }
		public float time { get { return started ? (paused ? pausedAt : Time.time) - startTime : 0; } set { startTime = (paused ? pausedAt : Time.time) - value; } }

		public bool isPlaying
		{
			get { return started && !paused && clip != null && (loop || time * Mathf.Abs(pitch) < clip.length); }
		}

		public void Play()
		{
			started = true;
			paused = false;
			startTime = Time.time;
		}

		public void Stop() { started = paused = false; }

		public void Pause()
		{
			if (!started || paused) return;
			pausedAt = Time.time;
			paused = true;
		}

		public void UnPause()
		{
			if (!paused) return;
			startTime += Time.time - pausedAt;
			paused = false;
		}
	}
}
