/*
 * Implements the emulator's IMachineLogger with empty methods, so every message and exception
 * passed in is dropped.
 */
using Phoenix.Output;
using System;
using UnityEngine;

public class MachineLogger : IMachineLogger
{
    public void Log(Exception e)
    {
	}

	public void Log(LOG_LEVEL level, string msg)
	{
	}
}
