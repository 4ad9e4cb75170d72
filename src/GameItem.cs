using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One wave at run time, built from an ItemDetail: its schedule, ranges, item types and gaps, and
/// the objects it has in play.
/// </summary>
public class GameItem
{
	/// <summary>
	/// The round window shared by every item; LavelGenerator moves it on.
	/// </summary>
	public static float StartTime;
	public static float EndTime;

	public float TimeInterval;
	public float TimeStamp;
	public int GameLavel;
	public float OriginMinX;
	public float OriginMinY;
	public float OriginMaxX;
	public float OriginMaxY;
	public float SpeedMinX;
	public float SpeedMinY;
	public float SpeedMaxX;
	public float SpeedMaxY;
	public float OrientationDirectionMin;
	public float OrientationDirectionMax;
	public string Text;
	public List<ItemType> itemTypes = new List<ItemType>();
	public List<float> GapScales = new List<float>();
	public List<GameObject> gameObjects = new List<GameObject>();

	// Zero origin, zero speed and direction -1 mean unset, as LavelGenerator resets them.
	private Vector2 origin = Vector2.zero;
	private Vector2 speed = Vector2.zero;
	private float orientationDirection = -1;

	public GameItem(float timeDiff, int gameLavel, float originMinX, float originMinY, float originMaxX, float originMaxY,
		float speedMinX, float speedMinY, float speedMaxX, float speedMaxY, float orientationDirectionMin,
		float orientationDirectionMax, ItemType[] itemTypes, float[] gapScales, string text)
	{
		TimeInterval = timeDiff;
		TimeStamp = timeDiff + Time.time;
		GameLavel = gameLavel;
		OriginMinX = originMinX;
		OriginMinY = originMinY;
		OriginMaxX = originMaxX;
		OriginMaxY = originMaxY;
		SpeedMinX = speedMinX;
		SpeedMinY = speedMinY;
		SpeedMaxX = speedMaxX;
		SpeedMaxY = speedMaxY;
		OrientationDirectionMin = orientationDirectionMin;
		OrientationDirectionMax = orientationDirectionMax;
		Text = text;
		SetItemTypes(itemTypes);
		SetGapScale(gapScales);
	}

	/// <summary>
	/// Where the first object of the wave starts. Unset, it is drawn between the minimum and the
	/// maximum on the next read and kept until reset.
	/// </summary>
	public Vector2 Origin
	{
		get
		{
			if (origin == Vector2.zero)
			{
				origin = new Vector2(Random.Range(OriginMinX, OriginMaxX), Random.Range(OriginMinY, OriginMaxY));
			}
			return origin;
		}
		set { origin = value; }
	}

	/// <summary>
	/// The speed of every object of the wave, drawn like Origin.
	/// </summary>
	public Vector2 Speed
	{
		get
		{
			if (speed == Vector2.zero)
			{
				speed = new Vector2(Random.Range(SpeedMinX, SpeedMaxX), Random.Range(SpeedMinY, SpeedMaxY));
			}
			return speed;
		}
		set { speed = value; }
	}

	/// <summary>
	/// The heading in degrees that the objects are lined up along, drawn like Origin.
	/// </summary>
	public float OrientationDirection
	{
		get
		{
			if (orientationDirection == -1)
			{
				orientationDirection = Random.Range(OrientationDirectionMin, OrientationDirectionMax);
			}
			return orientationDirection;
		}
		set { orientationDirection = value; }
	}

	public void SetItemTypes(ItemType[] types)
	{
		itemTypes.Clear();
		itemTypes.AddRange(types);
	}

	public void SetGapScale(float[] gapScales)
	{
		GapScales.Clear();
		GapScales.AddRange(gapScales);
	}
}
