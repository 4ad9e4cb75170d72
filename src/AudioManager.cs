using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays the sounds set in the inspector, one AudioSource each, following the stored sound
/// settings: music at BackgroundMusicValue, effects at SoundEffectValue.
/// </summary>
public class AudioManager : MonoBehaviour
{
	public enum SoundName { BackgroundMusic, PlayerDie, CoinCollected }

	[Serializable]
	public class Sound
	{
		public SoundName name;
		public AudioClip clip;
		public bool loop;
	}

	/// <summary>
	/// 0 for the music on GameManager, 1 for the play scene's effects.
	/// </summary>
	public int id;
	public Sound[] sounds = new Sound[0];

	private readonly Dictionary<SoundName, AudioSource> sources = new Dictionary<SoundName, AudioSource>();

	void Awake()
	{
		foreach (Sound sound in sounds)
		{
			AudioSource source = gameObject.AddComponent<AudioSource>();
			source.clip = sound.clip;
			source.loop = sound.loop;
			source.playOnAwake = false;
			sources[sound.name] = source;
		}
	}

	void Start()
	{
		if (sources.ContainsKey(SoundName.BackgroundMusic))
		{
			Play(SoundName.BackgroundMusic, false);
		}
	}

	/// <summary>
	/// Music plays when switched on in the settings, or when forced; effects when switched on.
	/// </summary>
	public void Play(SoundName name, bool force)
	{
		AudioSource source = sources[name];
		if (name == SoundName.BackgroundMusic)
		{
			// A forced play is the Settings preview: it keeps the live volume from ChangeVolume.
			if (!force)
			{
				source.volume = GameManager.Instance.BackgroundMusicValue;
				if (!GameManager.Instance.IsBackgroundMusicOn)
				{
					return;
				}
			}
		}
		else
		{
			if (!GameManager.Instance.IsSoundEffectOn)
			{
				return;
			}
			source.volume = GameManager.Instance.SoundEffectValue;
		}
		source.Play();
	}

	public void PlayOneShot(SoundName name)
	{
		if (GameManager.Instance.IsSoundEffectOn)
		{
			AudioSource source = sources[name];
			source.volume = GameManager.Instance.SoundEffectValue;
			source.PlayOneShot(source.clip);
		}
	}

	public void Stop(SoundName name)
	{
		sources[name].Stop();
	}

	public void Pause(SoundName name)
	{
		sources[name].Pause();
	}

	public bool IsPlaying(SoundName name)
	{
		return sources[name].isPlaying;
	}

	/// <summary>
	/// Sets the music's live volume (0..1) without storing it.
	/// </summary>
	public void ChangeVolume(float volume)
	{
		sources[SoundName.BackgroundMusic].volume = volume;
	}
}
