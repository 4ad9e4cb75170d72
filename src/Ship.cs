/*
 * Serializable record of one ship skin: names, lock state and cost.
 */
using System;

[Serializable]
public class Ship
{
	public string ShipName;
	public string SkinName;
	public bool IsLocked;
	public int Cost;
}
