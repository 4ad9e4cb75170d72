// Stand-in for the Google Mobile Ads SDK: ads load at once and raise their events on the caller's thread; nothing is drawn.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
	public class AdRequest
	{
		public class Builder
		{
			public AdRequest Build()
			{
				return new AdRequest();
			}
		}
	}

	public class AdSize
	{
		public static readonly AdSize SmartBanner = new AdSize();
	}

	public enum AdPosition { Top, Bottom }

	public class Reward : EventArgs
	{
		public string Type { get; set; }
		public double Amount { get; set; }
	}

	public class BannerView
	{
		public event EventHandler<EventArgs> OnAdLoaded;

		public BannerView(string adUnitId, AdSize adSize, AdPosition position)
		{
		}

		public void LoadAd(AdRequest request)
		{
			OnAdLoaded?.Invoke(this, EventArgs.Empty);
		}

		public void Show()
		{
			Debug.Log("ads: banner shown");
		}

		/// <summary>
		/// Empty in this stub; in the Google Mobile Ads SDK, Destroy releases the banner.
		/// </summary>
		public void Destroy()
		{
		}
	}

	public class InterstitialAd
	{
		private bool loaded;

		public event EventHandler<EventArgs> OnAdLoaded;
		public event EventHandler<EventArgs> OnAdClosed;

		public InterstitialAd(string adUnitId)
		{
		}

		public void LoadAd(AdRequest request)
		{
			loaded = true;
			OnAdLoaded?.Invoke(this, EventArgs.Empty);
		}

		public bool IsLoaded()
		{
			return loaded;
		}

		public void Show()
		{
			if (loaded)
			{
				loaded = false;
				Debug.Log("ads: interstitial shown");
				OnAdClosed?.Invoke(this, EventArgs.Empty);
			}
		}
	}

	public class RewardBasedVideoAd
	{
		private bool loaded;

		public static RewardBasedVideoAd Instance { get; } = new RewardBasedVideoAd();

		public event EventHandler<EventArgs> OnAdLoaded;
		public event EventHandler<Reward> OnAdRewarded;
		public event EventHandler<EventArgs> OnAdClosed;

		private RewardBasedVideoAd()
		{
		}

		public void LoadAd(AdRequest request, string adUnitId)
		{
			loaded = true;
			OnAdLoaded?.Invoke(this, EventArgs.Empty);
		}

		public bool IsLoaded()
		{
			return loaded;
		}

		/// <summary>
		/// Plays to the end at once: rewarded, then closed.
		/// </summary>
		public void Show()
		{
			if (loaded)
			{
				loaded = false;
				Debug.Log("ads: reward video shown");
				// The reward is fixed at type coins and amount 1; in the SDK the type and amount
				// come from the ad unit's reward settings.
				OnAdRewarded?.Invoke(this, new Reward { Type = "coins", Amount = 1 });
				OnAdClosed?.Invoke(this, EventArgs.Empty);
			}
		}
	}
}
