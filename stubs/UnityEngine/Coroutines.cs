// Stand-in for Unity coroutines and yield instructions, plus Time and Input as the host advances them.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_Owner;
		internal string m_Name;
		internal bool m_Done;
		// Nested IEnumerators run inside the same coroutine.
		internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
		internal object m_Wait;
		internal int m_Frame;
		internal double m_Until;

		internal void Stop()
		{
			m_Done = true;
			m_Owner.m_Routines.Remove(this);
		}

		// Whether the yield waited on is over (WaitForEndOfFrame is resumed separately).
		internal bool Ready()
		{
			if (m_Frame >= Time.frameCount || m_Wait is WaitForEndOfFrame) return false;
			if (m_Wait is WaitForSeconds) return Time.m_Time >= m_Until;
			if (m_Wait is Coroutine) return ((Coroutine)m_Wait).m_Done;
			var a = m_Wait as AsyncOperation;
			return a == null || a.isDone;
		}

		// Runs to the next yield.
		internal void Step()
		{
			while (!m_Done)
			{
				IEnumerator top = m_Stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { Debug.LogException(e); Stop(); return; }
				if (m_Done) return;
				if (!more)
				{
					m_Stack.Pop();
					if (m_Stack.Count == 0) Stop();
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator) { m_Stack.Push((IEnumerator)y); continue; }
				m_Wait = y;
				m_Frame = Time.frameCount;
				if (y is WaitForSeconds) m_Until = Time.m_Time + ((WaitForSeconds)y).m_Seconds;
				return;
			}
		}
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_Seconds;
		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
	}

	// Run as a nested enumerator: waits while keepWaiting.
	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public void Reset() { }
	}

	public sealed class WaitUntil : CustomYieldInstruction
	{
		readonly Func<bool> m_Predicate;
		public WaitUntil(Func<bool> predicate) { m_Predicate = predicate; }
		public override bool keepWaiting { get { return !m_Predicate(); } }
	}

	public static class Time
	{
		internal static double m_Time, m_Real;
		public static float time { get { return (float)m_Time; } }
		public static float deltaTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static int frameCount { get; private set; }
		public static float timeScale { get; set; } = 1f;

		internal static void Advance(float dt)
		{
			unscaledDeltaTime = dt;
			// The dt passed in is used in full. Unity caps deltaTime at Time.maximumDeltaTime, so
			// one long frame there advances scaled time by less.
			deltaTime = dt * timeScale;
			m_Time += deltaTime;
			m_Real += dt;
			frameCount++;
		}

		internal static void Reset()
		{
			m_Time = m_Real = 0;
			deltaTime = unscaledDeltaTime = 0;
			frameCount = 0;
			timeScale = 1f;
		}
	}

	// Keys from EngineHost.PressKey/ReleaseKey; "down" lasts for the next frame.
	public static class Input
	{
		static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), nextDown = new HashSet<KeyCode>();

		public static bool GetKey(KeyCode key) { return held.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }

		internal static void Press(KeyCode k) { if (held.Add(k)) nextDown.Add(k); }
		internal static void Release(KeyCode k) { held.Remove(k); }

		internal static void Advance()
		{
			down.Clear(); down.UnionWith(nextDown); nextDown.Clear();
		}

		internal static void Reset() { held.Clear(); down.Clear(); nextDown.Clear(); }
	}

	public enum KeyCode
	{
		None = 0, Return = 13, Escape = 27,
		A = 97, D = 100, E = 101, M = 109, P = 112, Q = 113, S = 115, W = 119,
		Delete = 127, Keypad0 = 256, Keypad2 = 258, Keypad4 = 260, Keypad6 = 262, Keypad8 = 264, KeypadMinus = 269,
		UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, Insert = 277, Home = 278, End = 279, PageUp = 280, PageDown = 281
	}
}
