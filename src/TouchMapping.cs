using UnityEngine;

/// <summary>
/// Positions of the touch d-pad and A/B/C buttons, kept as canvas ratios in PlayerPrefs.
/// </summary>
public static class TouchMapping
{
	public enum TOUCH_MAP
	{
		DPAD,
		BUTTON_A,
		BUTTON_B,
		BUTTON_C
	}

	const string KEY_PREFIX = "key_touch_map_";

	public static void SaveTouchMap(TOUCH_MAP item, Vector2 ratio)
	{
		PlayerPrefs.SetFloat(KEY_PREFIX + item + "_x", ratio.x);
		PlayerPrefs.SetFloat(KEY_PREFIX + item + "_y", ratio.y);
	}

	/// <summary>
	/// (Infinity, Infinity) for an item never saved.
	/// </summary>
	public static Vector2 LoadTouchMap(TOUCH_MAP item)
	{
		return new Vector2(PlayerPrefs.GetFloat(KEY_PREFIX + item + "_x", float.PositiveInfinity),
			PlayerPrefs.GetFloat(KEY_PREFIX + item + "_y", float.PositiveInfinity));
	}
}
