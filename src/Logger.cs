using UnityEngine;
using System.Diagnostics;
using Debug = UnityEngine.Debug;

/// <summary>
/// Logger utilitiy for printing Debug log, Warning and Error.
/// </summary>
public static class Logger {

    /// <summary>
    /// Every method is Conditional("DEBUG"): calls, including building their message strings, are
    /// compiled out unless DEBUG is defined where they are called. Each message is prefixed with
    /// TAG and a space.
    /// </summary>
    private static string TAG = "JumpSurvival";

    // Debug Logs
    [Conditional("DEBUG")]
	public static void D(string logMsg) {
        Debug.Log(TAG+" "+logMsg);
	}

	[Conditional("DEBUG")]
	public static void D(string logMsg, UnityEngine.Object obj) {
        Debug.Log(TAG + " " + logMsg,obj);
	}

	// Error Logs
	[Conditional("DEBUG")]
	public static void E(string logMsg )
	{
		Debug.LogError(TAG + " " + logMsg);
	}

	[Conditional("DEBUG")]
	public static void E( string logMsg, UnityEngine.Object obj) {
        Debug.LogError(TAG + " " + logMsg, obj);
	}

	// Warning Logs
	[Conditional("DEBUG")]
	public static void W(string logMsg )
	{
		Debug.LogWarning(TAG + " " + logMsg);
	}
}
