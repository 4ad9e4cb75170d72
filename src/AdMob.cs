using System;
using GoogleMobileAds.Api;
using UnityEngine;

/// <summary>
/// The game's wrapper over Google Mobile Ads. The banner and the interstitial are shared by the
/// whole app; the rewarded video is the SDK's singleton, whose events each wrapper forwards until
/// RemoveRewardBasedVideoAdDelegates.
/// </summary>
public class AdMob
{
	public enum AdType { BannerAd, InterstitialAd, RewardVideoAd }

	private const string BannerAdUnitId = "banner-ad-unit";
	private const string InterstitialAdUnitId = "interstitial-ad-unit";
	private const string RewardVideoAdUnitId = "reward-video-ad-unit";

	private static BannerView bannerView;
	private static bool isBannerLoaded, isBannerShown;
	private static InterstitialAd interstitialAd;
	private readonly RewardBasedVideoAd rewardBasedVideoAd = RewardBasedVideoAd.Instance;

	public event EventHandler<EventArgs> OnRewardAdLoaded;
	public event EventHandler<EventArgs> OnRewardAdClosed;
	public event EventHandler<Reward> OnRewardAdRewarded;

	public bool IsInterstitialAdWaitingForShow { get; set; }
	public bool IsRewardBasedVideoAdWaitingForShow { get; set; }

	/// <summary>
	/// The smart banner's size in world units: the width of the main camera's view by 50 dp.
	/// </summary>
	public static Vector2 smartBannerSize
	{
		get
		{
			Camera camera = Camera.main;
			float unitsPerPixel = 2 * camera.orthographicSize / Screen.height;
			return new Vector2(2 * camera.orthographicSize * camera.aspect, 50 * Screen.dpi / 160 * unitsPerPixel);
		}
	}

	public AdMob()
	{
		rewardBasedVideoAd.OnAdLoaded += HandleRewardAdLoaded;
		rewardBasedVideoAd.OnAdRewarded += HandleRewardAdRewarded;
		rewardBasedVideoAd.OnAdClosed += HandleRewardAdClosed;
	}

	public void LoadAds(AdType adType)
	{
		switch (adType)
		{
			case AdType.BannerAd:
				if (bannerView == null)
				{
					bannerView = new BannerView(BannerAdUnitId, AdSize.SmartBanner, AdPosition.Bottom);
					bannerView.OnAdLoaded += (sender, args) => isBannerLoaded = true;
					bannerView.LoadAd(new AdRequest.Builder().Build());
				}
				break;
			case AdType.InterstitialAd:
				// An interstitial is spent once shown, so a new one is made for the next load.
				if (interstitialAd == null || !interstitialAd.IsLoaded())
				{
					interstitialAd = new InterstitialAd(InterstitialAdUnitId);
					interstitialAd.LoadAd(new AdRequest.Builder().Build());
				}
				break;
			case AdType.RewardVideoAd:
				if (!rewardBasedVideoAd.IsLoaded())
				{
					rewardBasedVideoAd.LoadAd(new AdRequest.Builder().Build(), RewardVideoAdUnitId);
				}
				break;
		}
	}

	public void LoadAllAds()
	{
		LoadAds(AdType.BannerAd);
		LoadAds(AdType.InterstitialAd);
		LoadAds(AdType.RewardVideoAd);
	}

	/// <summary>
	/// The banner is loaded if needed and shown at the bottom; the others show only when loaded.
	/// </summary>
	public void ShowAd(AdType adType)
	{
		switch (adType)
		{
			case AdType.BannerAd:
				LoadAds(AdType.BannerAd);
				bannerView.Show();
				isBannerShown = true;
				break;
			case AdType.InterstitialAd:
				if (IsAdLoaded(AdType.InterstitialAd))
				{
					interstitialAd.Show();
				}
				break;
			case AdType.RewardVideoAd:
				if (IsAdLoaded(AdType.RewardVideoAd))
				{
					rewardBasedVideoAd.Show();
				}
				break;
		}
	}

	/// <summary>
	/// Removes the banner; the other ads are spent by showing them.
	/// </summary>
	public void RemoveAd(AdType adType)
	{
		if (adType == AdType.BannerAd && bannerView != null)
		{
			bannerView.Destroy();
			bannerView = null;
			isBannerLoaded = false;
			isBannerShown = false;
		}
	}

	public bool IsAdLoaded(AdType adType)
	{
		switch (adType)
		{
			case AdType.BannerAd:
				return isBannerLoaded && isBannerShown;
			case AdType.InterstitialAd:
				return interstitialAd != null && interstitialAd.IsLoaded();
			default:
				return rewardBasedVideoAd.IsLoaded();
		}
	}

	public void RemoveRewardBasedVideoAdDelegates()
	{
		rewardBasedVideoAd.OnAdLoaded -= HandleRewardAdLoaded;
		rewardBasedVideoAd.OnAdRewarded -= HandleRewardAdRewarded;
		rewardBasedVideoAd.OnAdClosed -= HandleRewardAdClosed;
	}

	private void HandleRewardAdLoaded(object sender, EventArgs args)
	{
		OnRewardAdLoaded?.Invoke(sender, args);
	}

	private void HandleRewardAdRewarded(object sender, Reward args)
	{
		OnRewardAdRewarded?.Invoke(sender, args);
	}

	private void HandleRewardAdClosed(object sender, EventArgs args)
	{
		OnRewardAdClosed?.Invoke(sender, args);
	}
}
