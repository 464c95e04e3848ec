// Stand-in for the Phoenix emulator core's interfaces: logger, configurator, video and sound outputs.
using System;

namespace Phoenix.Output
{
	public enum LOG_LEVEL { Debug, Info, Warning, Error }

	public interface IMachineLogger
	{
		void Log(Exception e);
		void Log(LOG_LEVEL level, string msg);
	}
}

namespace Phoenix.Machine
{
	// Host keys per player, in pad button order (A, B, C, X, Y, Z, Start, Mode, Up, Down, Left, Right).
	public class Configurator
	{
		internal int[][] PlayerKeys = { new int[12], new int[12] };

		public void SetPlayerKeys(int[] keysPlayer1, int[] keysPlayer2) { PlayerKeys = new[] { keysPlayer1, keysPlayer2 }; }
	}
}

namespace Phoenix.Machine.Video
{
	public interface IVideoOutputHandler
	{
		void Link(int[] buffer, int width, int height);
		void Reset();
		void Resize(int width, int height);
		void SetBuffer(int[] ibuffer, bool filtered);
	}
}

namespace Phoenix.Machine.Sound
{
	// No audio device: keeps whether the sound context is active.
	public class OpenALSoundOutputHandler
	{
		public bool Active { get; private set; }

		public void UpdateContext(bool active) { Active = active; }
	}
}
