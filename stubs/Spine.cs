// Stand-in for the Spine runtime: a skeleton animation that records the animation and skin it is given.
using UnityEngine;

namespace Spine
{
	public class TrackEntry
	{
		public int TrackIndex { get; }
		public string AnimationName { get; }
		public bool Loop { get; }

		public TrackEntry(int trackIndex, string animationName, bool loop)
		{
			TrackIndex = trackIndex;
			AnimationName = animationName;
			Loop = loop;
		}
	}

	public class AnimationState
	{
		// The entry playing on track 0 (the only track the game uses), null before the first SetAnimation.
		public TrackEntry Current { get; private set; }

		public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
		{
			TrackEntry entry = new TrackEntry(trackIndex, animationName, loop);
			if (trackIndex == 0)
			{
				Current = entry;
			}
			return entry;
		}
	}

	public class Skeleton
	{
		public string SkinName { get; private set; } = "default";

		public void SetSkin(string skinName)
		{
			SkinName = skinName;
		}
	}
}

namespace Spine.Unity
{
	public class SkeletonAnimation : MonoBehaviour
	{
		public float timeScale = 1f;
		// Created in initialisers so another component's Awake can use them before this one's runs.
		public Spine.AnimationState state = new Spine.AnimationState();
		public Spine.Skeleton Skeleton { get; private set; } = new Spine.Skeleton();
	}
}
