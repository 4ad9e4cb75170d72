using System;

/// <summary>
/// The contents of one stage file (Resources/game_play_data_stage*.json).
/// </summary>
[Serializable]
public class Item
{
	public ItemDetail[] Items;
}
