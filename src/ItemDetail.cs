using System;

/// <summary>
/// One wave of a stage: when it comes (seconds after the levels are loaded, and again each round),
/// the ranges its origin, speed and direction (degrees) are drawn from, and the line of items it
/// brings with the gap scales between them.
/// </summary>
[Serializable]
public class ItemDetail
{
	public float TimeDiff;
	public int GameLavel;
	public float OriginMinX;
	public float OriginMaxX;
	public float OriginMinY;
	public float OriginMaxY;
	public float SpeedMinX;
	public float SpeedMaxX;
	public float SpeedMinY;
	public float SpeedMaxY;
	public float OrientationDirectionMin;
	public float OrientationDirectionMax;
	public ItemType[] ItemTypes;
	public float[] GapScales;
	public string Text;
}
