// Stand-in for the Vibration plugin: prints the length instead of vibrating the device.
using UnityEngine;

public static class Vibration
{
	public static void Vibrate(long milliseconds)
	{
		Debug.Log("vibrate: " + milliseconds + " ms");
	}
}
