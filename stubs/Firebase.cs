// Stand-in for Firebase Analytics: events and user properties are printed, one line each.
using System.Linq;
using UnityEngine;

namespace Firebase.Analytics
{
	public class Parameter
	{
		public string Name { get; }
		public object Value { get; }

		public Parameter(string parameterName, string parameterValue)
		{
			Name = parameterName;
			Value = parameterValue;
		}

		public Parameter(string parameterName, long parameterValue)
		{
			Name = parameterName;
			Value = parameterValue;
		}

		public Parameter(string parameterName, double parameterValue)
		{
			Name = parameterName;
			Value = parameterValue;
		}

		public override string ToString()
		{
			return Name + "=" + Value;
		}
	}

	/// <summary>
	/// Unlike Firebase Analytics, which checks event and parameter names for length and characters,
	/// this stub prints any name unchanged.
	/// </summary>
	public static class FirebaseAnalytics
	{
		public static void LogEvent(string name, string parameterName, string parameterValue)
		{
			Debug.Log("analytics: " + name + " " + parameterName + "=" + parameterValue);
		}

		public static void LogEvent(string name, params Parameter[] parameters)
		{
			Debug.Log(("analytics: " + name + " " + string.Join(" ", parameters.Select(p => p.ToString()))).TrimEnd());
		}

		public static void SetUserProperty(string name, string property)
		{
			Debug.Log("analytics: user property " + name + "=" + property);
		}
	}
}
