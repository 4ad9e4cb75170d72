// Stand-in for Unity's audio source, animator and canvas group: state only, no sound device or animation.
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1;
		public bool loop;
		public bool playOnAwake = true;
		public bool isPlaying { get; private set; }

		public void Play()
		{
			isPlaying = true;
			// A source without a clip (a video's sound) plays nothing of its own.
			if (clip != null)
				Debug.Log("sound: play " + clip.name + " (volume " + volume.ToString(CultureInfo.InvariantCulture) + ")");
		}

		public void Pause()
		{
			isPlaying = false;
		}

		public void Stop()
		{
			isPlaying = false;
		}

		public void PlayOneShot(AudioClip clip, float volumeScale = 1)
		{
			Debug.Log("sound: one shot " + clip?.name);
		}
	}

	public class Animator : Behaviour
	{
		public float speed = 1;
		private readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();

		public void SetBool(string name, bool value)
		{
			bools[name] = value;
		}

		public bool GetBool(string name)
		{
			return bools.TryGetValue(name, out bool value) && value;
		}
	}

	public class CanvasGroup : Behaviour
	{
		public float alpha = 1;
		public bool blocksRaycasts = true;
	}
}
