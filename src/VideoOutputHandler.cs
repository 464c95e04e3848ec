/*
 * Takes the emulator's frame as an int array of packed pixels and copies it into a byte buffer
 * sized for a power-of-two RGBA32 texture, which PhoenixManager uploads every frame. Link or
 * Resize sets the sizes and allocates that buffer, so one must run before UpdateTexture.
 */
using System;
using Phoenix.Machine.Video;
using UnityEngine;

public class VideoOutputHandler : IVideoOutputHandler
{
	public const int TEXTURE_PIXEL_SIZE = 4;
	public int WIDTH { get { return _WIDTH; } }
	public int HEIGHT { get { return _HEIGHT; } }
	public int[] DATA { get { return _IMG; } }
	public byte[] BUFFER { get { return _BUFFER;} }

	private int _WIDTH;
	private int _HEIGHT;
	private int[] _IMG;
	private byte[] _BUFFER;
			
	public void Link(int[] buffer, int width, int height)
	{
		_WIDTH = width;
		_HEIGHT = height;
		_IMG = buffer;
		// The emulator's array is kept by reference, so its later writes appear in the next
		// upload; a 320×224 frame gets 512 × 4 × 256 = 524288 bytes.
		_BUFFER = new byte[ nextPowerOfTwo(width)*TEXTURE_PIXEL_SIZE * nextPowerOfTwo(height)];
	}

	public void Reset()
	{
	}

	public void Resize(int width, int height)
	{
        _WIDTH = width;
        _HEIGHT = height;
		_IMG = new int[_WIDTH * _HEIGHT];
		_BUFFER = new byte[nextPowerOfTwo(width)*TEXTURE_PIXEL_SIZE * nextPowerOfTwo(height)];
	}

	public void SetBuffer (int[] ibuffer, bool filtered)
	{
	}

	public void UpdateTexture (Texture2D curTexture)
	{
		// Each int is one 4-byte pixel, so source row r starts at byte r × WIDTH × 4 and lands at
		// (r + y) × texture width × 4; y places the image in the last HEIGHT rows of the data.
		int offset = curTexture.width * TEXTURE_PIXEL_SIZE;
		int y = curTexture.height - _HEIGHT;

		for ( int r = 0; r < HEIGHT; r++ ){
			Buffer.BlockCopy (_IMG, r * WIDTH * TEXTURE_PIXEL_SIZE, _BUFFER, (r + y) * offset, WIDTH * TEXTURE_PIXEL_SIZE);
		}
		curTexture.LoadRawTextureData(_BUFFER);
		curTexture.Apply();
	}

	private int nextPowerOfTwo(int value) {
		if(Mathf.IsPowerOfTwo(value))
			return value;
		return Mathf.NextPowerOfTwo (value);
	}
}
