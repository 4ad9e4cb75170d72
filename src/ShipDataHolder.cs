using System;

/// <summary>
/// Every ship and skin of the shop, in grid order; stored as JSON in GameManager.ShipData.
/// </summary>
[Serializable]
public class ShipDataHolder
{
	public Ship[] Ships;
}
