using UnityEngine;

namespace MyClasses
{
	/// <summary>
	/// Tagged debug log.
	/// </summary>
	public static class MyLogger
	{
		public static void Log(string tag, string message)
		{
			Debug.Log("[" + tag + "] " + message);
		}
	}
}
