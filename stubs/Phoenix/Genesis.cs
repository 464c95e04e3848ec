// Stand-in for the Phoenix Genesis emulator core: no CPU; a frame drawn from ROM, frame count and pads.
// Work RAM (big-endian): 0x0000 frame count (32 bits), 0x0004/0x0006 view x/y moved by pad 1's d-pad,
// 0x0008/0x000A pad 1/pad 2 buttons (bit i = button i in Configurator order).
using System;
using System.IO;
using Phoenix.Machine;
using Phoenix.Machine.Sound;
using Phoenix.Machine.Video;
using Phoenix.Output;

namespace Phoenix.Machine.Genesis
{
	public delegate void SaveStateCompleted(bool success);

	public static class SaveGameUtils
	{
		public static long GetFileSize(string path) { return new FileInfo(path).Length; }
	}

	public class GenesisInput
	{
		internal readonly byte[][] Pads;

		public GenesisInput(Configurator configurator)
		{
			Pads = new[] { new byte[configurator.PlayerKeys[0].Length], new byte[configurator.PlayerKeys[1].Length] };
		}

		// Nonzero byte = button held.
		public void UpdateGamePads(byte[] pad1, byte[] pad2)
		{
			lock (Pads)
			{
				Array.Copy(pad1, Pads[0], Math.Min(pad1.Length, Pads[0].Length));
				Array.Copy(pad2, Pads[1], Math.Min(pad2.Length, Pads[1].Length));
			}
		}

		internal int Bits(int p)
		{
			int b = 0;
			lock (Pads) for (int i = 0; i < Pads[p].Length; i++) if (Pads[p][i] != 0) b |= 1 << i;
			return b;
		}
	}

	public class Genesis
	{
		const int WIDTH = 320, HEIGHT = 224;
		public GenesisInput _input;

		readonly IMachineLogger log;
		readonly IVideoOutputHandler video;
		// Room for the 240-line (PAL) mode; this 224-line mode fills the first rows.
		readonly int[] frame = new int[WIDTH * 240];
		readonly byte[] ram = new byte[0x10000];
		readonly object sync = new object();
		byte[] rom = new byte[0];
		string dir = "", pendingLoad;
		long frames;

		public Genesis(Configurator configurator, IMachineLogger logger, OpenALSoundOutputHandler soundHandler, IVideoOutputHandler videoHandler)
		{
			_input = new GenesisInput(configurator);
			log = logger;
			video = videoHandler;
			video.Link(frame, WIDTH, HEIGHT);
		}

		public void setWorkingDir(string path)
		{
			dir = path;
			log.Log(LOG_LEVEL.Info, "Working dir: " + path);
		}

		public void loadGame(byte[] data)
		{
			lock (sync)
			{
				rom = data;
				Array.Clear(ram, 0, ram.Length);
				frames = 0;
			}
			video.Reset();
			log.Log(LOG_LEVEL.Info, "ROM loaded: " + data.Length + " bytes");
		}

		/// <summary>
		/// No game code or sound is run here: muteSound is ignored and the picture is a pattern
		/// computed from ROM bytes, the frame count and the pads, where an emulator core would run
		/// the game and produce its audio.
		/// </summary>
		public void update(bool skipFrame, bool muteSound)
		{
			lock (sync)
			{
				if (pendingLoad != null) Load();
				frames++;
				Put(0, (int)frames, 4);
				int p1 = _input.Bits(0), p2 = _input.Bits(1);
				int vx = Get(4, 2) + ((p1 >> 11) & 1) - ((p1 >> 10) & 1), vy = Get(6, 2) + ((p1 >> 9) & 1) - ((p1 >> 8) & 1);
				Put(4, vx, 2); Put(6, vy, 2); Put(8, p1, 2); Put(10, p2, 2);
				if (skipFrame) return;
				vx &= 0xFFFF; vy &= 0xFFFF;
				int n = rom.Length, f = (int)frames, m = (p1 | p2 << 12) * 37;
				for (int y = 0; y < HEIGHT; y++)
					for (int x = 0; x < WIDTH; x++)
					{
						int v = n == 0 ? 0 : rom[((y + vy) * WIDTH + x + vx) % n];
						frame[y * WIDTH + x] = v | ((v + f) & 255) << 8 | ((x ^ y ^ m) & 255) << 16 | 255 << 24;
					}
			}
			video.SetBuffer(frame, false);
		}

		// File: frame count (8 bytes) then the 64 KiB RAM.
		public bool saveState(string filePath)
		{
			try
			{
				lock (sync)
				{
					var b = new byte[8 + ram.Length];
					BitConverter.GetBytes(frames).CopyTo(b, 0);
					ram.CopyTo(b, 8);
					File.WriteAllBytes(Path.Combine(dir, filePath), b);
				}
				log.Log(LOG_LEVEL.Info, "State saved: " + filePath);
				return true;
			}
			catch (Exception e) { log.Log(e); return false; }
		}

		// Read before the next update.
		public void requestStateLoad(string filePath) { lock (sync) pendingLoad = filePath; }

		void Load()
		{
			string p = pendingLoad;
			pendingLoad = null;
			try
			{
				var b = File.ReadAllBytes(Path.Combine(dir, p));
				frames = BitConverter.ToInt64(b, 0);
				Array.Copy(b, 8, ram, 0, ram.Length);
				log.Log(LOG_LEVEL.Info, "State loaded: " + p);
			}
			catch (Exception e) { log.Log(e); }
		}

		// isWord: 16 bits, else 32 bits; isDecimal: BCD digits.
		public int getValueAt(int address, bool isWord, bool isDecimal)
		{
			int v;
			lock (sync) v = Get(address, isWord ? 2 : 4);
			if (!isDecimal) return v;
			int d = 0;
			for (int s = isWord ? 12 : 28; s >= 0; s -= 4) d = d * 10 + ((v >> s) & 15);
			return d;
		}

		public int getByteAt(int address) { lock (sync) return ram[address & 0xFFFF]; }

		int Get(int a, int len)
		{
			int v = 0;
			for (int i = 0; i < len; i++) v = v << 8 | ram[(a + i) & 0xFFFF];
			return v;
		}

		void Put(int a, int v, int len)
		{
			for (int i = len - 1; i >= 0; i--, v >>= 8) ram[(a + i) & 0xFFFF] = (byte)v;
		}
	}
}
