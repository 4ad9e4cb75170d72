// Stand-in for Unity's VideoPlayer: prepares when its url names an existing file; nothing is decoded or drawn.
using System;
using System.IO;

namespace UnityEngine.Video
{
	public enum VideoSource { VideoClip, Url }

	public enum VideoAspectRatio { NoScaling, FitVertically, FitHorizontally, FitInside, FitOutside, Stretch }

	public enum VideoAudioOutputMode { None, AudioSource, Direct, APIOnly }

	public class VideoPlayer : Behaviour
	{
		// The size of the decoded frames, set by the host.
		public static int textureWidth = 1280;
		public static int textureHeight = 720;

		public bool playOnAwake = true;
		public VideoSource source;
		public string url;
		public VideoAspectRatio aspectRatio = VideoAspectRatio.FitHorizontally;
		public VideoAudioOutputMode audioOutputMode = VideoAudioOutputMode.Direct;
		public bool isPrepared { get; private set; }
		public bool isPlaying { get; private set; }
		public Texture texture { get; private set; }

		public void EnableAudioTrack(ushort trackIndex, bool enabled)
		{
		}

		public void SetTargetAudioSource(ushort trackIndex, AudioSource source)
		{
		}

		public void Prepare()
		{
			string path = url != null && url.StartsWith("file://") ? new Uri(url).LocalPath : url;
			// Unity prepares asynchronously, finishing frames later; here isPrepared is settled
			// within the call by a file check.
			isPrepared = File.Exists(path);
			texture = isPrepared ? new RenderTexture(textureWidth, textureHeight, 0) : null;
		}

		public void Play()
		{
			isPlaying = true;
			Debug.Log("video: playing " + url);
		}

		public void Pause()
		{
			isPlaying = false;
		}

		public void Stop()
		{
			isPlaying = false;
			isPrepared = false;
			texture = null;
		}
	}
}
