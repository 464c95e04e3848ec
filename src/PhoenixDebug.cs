/*
 * Offers Log, LogError and LogWarning overloads shaped like Unity's Debug methods, each with an
 * extra calledClass argument. Every body is empty, so calls through this class, including all
 * logging in the billing and emulator code, produce no output. Arguments are still evaluated, so
 * string concatenation at call sites still runs.
 */
using UnityEngine;
using System;

public static class PhoenixDebug {
	
	#region log
	public static void Log(object message, UnityEngine.Object context, string calledClass = "")
	{
	}
	
	public static void Log(object message, string calledClass = "")
	{
	}

	public static void LogFormat(string format, string CalledClass = "", params object[] args)
	{	
	}
	#endregion
	
	#region LogError
	public static void LogError(object message, UnityEngine.Object context, string calledClass = "")
	{
	}
	
	public static void LogError(object message, string calledClass = "")
	{
	}
	
	public static void LogErrorFormat(string format, string calledClass = "", params object[] args)
	{
	}
	#endregion
	
	#region LogWarning
	public static void LogWarning(object message, UnityEngine.Object context, string calledClass = "")
	{
	}
	
	public static void LogWarning(object message, string calledClass = "")
	{
	}
	
	public static void LogWarningFormat(string format, string calledClass = "", params object[] args)
	{
	}
	#endregion
}
