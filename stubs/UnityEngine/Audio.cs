// Stand-in for the engine's audio (AudioClip, AudioSource): play state only, no sound.
namespace UnityEngine
{
	public class AudioClip : Object
	{
		/// A placeholder clip of 2 s (Resources.Load gives one).
		public AudioClip(string theName)
		{
			name = theName;
		}

		public float length { get { return 2f; } }
	}

	/// Playing is kept as state: a non-looping clip ends its length (Time.time) after it was started.
	public class AudioSource : Behaviour
	{
		AudioClip itsClip;
		float itsVolume = 1f;
		bool itsLoop;
		bool itsPlaying;
		bool itsPaused;
		float itsStartTime;
		float itsPausedAt;

		public AudioClip clip
		{
			get { return itsClip; }
			set
			{
				if (value != itsClip)
					Stop();
				itsClip = value;
			}
		}
		public float volume { get { return itsVolume; } set { itsVolume = Mathf.Clamp01(value); } }
		public bool loop { get { return itsLoop; } set { itsLoop = value; } }

		public bool isPlaying
		{
			get
			{
				if (itsPlaying && !itsLoop && Time.time - itsStartTime >= itsClip.length)
					itsPlaying = false;
				return itsPlaying;
			}
		}

		public void Play()
		{
			if (itsClip == null)
				return;
			itsStartTime = itsPaused ? Time.time - itsPausedAt : Time.time;
			itsPaused = false;
			itsPlaying = true;
		}

		public void Pause()
		{
			if (!isPlaying)
				return;
			itsPausedAt = Time.time - itsStartTime;
			itsPaused = true;
			itsPlaying = false;
		}

		public void Stop()
		{
			itsPlaying = false;
			itsPaused = false;
		}
	}
}
