using System;

/// <summary>
/// One in-house ad from the game server's ad list.
/// </summary>
[Serializable]
public class InHouseAdData
{
	public string adId;
	public string adType;
	public string adLink;
	public string dynamicLinkPlayStore;
	public string dynamicLinkAppStore;

	/// <summary>
	/// The local copy of the video at adLink; a property, so it is not serialized.
	/// </summary>
	public string CachePath { get; set; }
}
