using System;
using System.Collections.Generic;
using UnityEngine;
using InControl;
using MyClasses;

/// <summary>
/// Turns the controllers (buttons mapped by ControllerConfig, d-pad, left stick), player one's keyboard
/// and the touch controls into the two pads' key states. In mapping mode device presses are reported instead.
/// </summary>
public class GameInputController : MonoBehaviour
{
	public const int KEY_COUNT = 12;
	// Pad indices, in the order of PhoenixManager's KEY_DEFAULT arrays:
	// A, B, C, X, Y, Z, Start, Mode, Up, Down, Left, Right.
	const int KEY_A = 0, KEY_B = 1, KEY_C = 2, KEY_START = 6, KEY_UP = 8;
	// The touch start button: a child of the TouchManager's object.
	const string START_BUTTON_NAME = "TouchButtonStart";

	// Player one's keyboard, the layout of PhoenixManager.KEY_DEFAULT_A.
	static readonly KeyCode[] KEYBOARD = {
		KeyCode.A, KeyCode.S, KeyCode.D,		// A, B, C
		KeyCode.Q, KeyCode.W, KeyCode.E,		// X, Y, Z
		KeyCode.Return, KeyCode.M,				// Start, Mode
		KeyCode.UpArrow, KeyCode.DownArrow, KeyCode.LeftArrow, KeyCode.RightArrow
	};

	// Up, Down, Left, Right of the d-pad, then of the left stick.
	static readonly InputControlType[] DIRECTIONS = {
		InputControlType.DPadUp, InputControlType.DPadDown, InputControlType.DPadLeft, InputControlType.DPadRight,
		InputControlType.LeftStickUp, InputControlType.LeftStickDown, InputControlType.LeftStickLeft, InputControlType.LeftStickRight
	};

	// What the touch buttons A, B, C and Start (TouchButtonStart) set on the touch device; its d-pad sets DPad*.
	static readonly InputControlType[] TOUCH_BUTTONS = {
		InputControlType.Action1, InputControlType.Action2, InputControlType.Action3, InputControlType.Start
	};

	static readonly Array CONTROL_TYPES = Enum.GetValues(typeof(InputControlType));

	/// <summary>
	/// False (pause dialog open) releases every key and stops reading; a game turning the
	/// controller on sets it again.
	/// </summary>
	public bool isEnableUpdate = true;

	private byte[][] mPlayerKeys = { new byte[KEY_COUNT], new byte[KEY_COUNT] };
	private Action<int, InputDevice> mOnDevicePressed;
	private GameObject mStartButton;

	public static GameInputController Instance { get; private set; }

	/// <summary>
	/// One array per player, 1 for a held key.
	/// </summary>
	public byte[][] PlayerKeys
	{
		get { return mPlayerKeys; }
	}

	void Awake()
	{
		Instance = this;
	}

	void OnEnable()
	{
		isEnableUpdate = true;
	}

	void OnDisable()
	{
		ClearKeys();
	}

	void Update()
	{
		ClearKeys();
		List<InputDevice> devices = InputManager.Devices;

		// Every control is read each frame, so a press counts as new on its own frame only.
		// Mapping works under the pause dialog too.
		for (int i = 0; i < devices.Count; i++)
		{
			if (WasAnyPressed(devices[i]) && mOnDevicePressed != null)
			{
				mOnDevicePressed(i, devices[i]);
			}
		}

		if (mOnDevicePressed != null || !isEnableUpdate)
		{
			return;
		}

		for (int i = 0; i < devices.Count && i < mPlayerKeys.Length; i++)
		{
			ReadDevice(i, devices[i]);
		}

		for (int k = 0; k < KEY_COUNT; k++)
		{
			if (Input.GetKey(KEYBOARD[k]))
			{
				mPlayerKeys[0][k] = 1;
			}
		}

		// Player one's touch controls, while the scene has them and they are enabled.
		if (TouchManager.Instance != null && TouchManager.ControlsEnabled)
		{
			for (int i = 0; i < TOUCH_BUTTONS.Length; i++)
			{
				Press(mPlayerKeys[0], i < 3 ? KEY_A + i : KEY_START, TouchManager.Device, TOUCH_BUTTONS[i]);
				Press(mPlayerKeys[0], KEY_UP + i, TouchManager.Device, DIRECTIONS[i]);
			}
		}
	}

	/// <summary>
	/// While set, every device with a new press is reported as (player index, device); null ends mapping.
	/// </summary>
	public void SetMappingMode(Action<int, InputDevice> onDevicePressed)
	{
		mOnDevicePressed = onDevicePressed;
	}

	/// <summary>
	/// Swaps the pad buttons that two controls feed on the current controller.
	/// </summary>
	public void SwapButton(InputControlType first, InputControlType second)
	{
		ControllerConfig.GameController map = ControllerConfig.Instance.CurrentController;
		map.A = Swap(map.A, first, second);
		map.B = Swap(map.B, first, second);
		map.C = Swap(map.C, first, second);
		map.Start = Swap(map.Start, first, second);
	}

	/// <summary>
	/// The pad button ("A", "B", "C", "Start") this control feeds on the current controller, else empty.
	/// </summary>
	public string GetNameBtnByCtrlType(InputControlType controlType)
	{
		ControllerConfig.GameController map = ControllerConfig.Instance.CurrentController;
		if (map.A == controlType) return "A";
		if (map.B == controlType) return "B";
		if (map.C == controlType) return "C";
		if (map.Start == controlType) return "Start";
		return string.Empty;
	}

	/// <summary>
	/// The swaps live in the controller config, which AccountManager saves.
	/// </summary>
	public void SaveInputSettings()
	{
		AccountManager.Instance.SaveControllerConfig();
	}

	public void UpdateStartButton(bool isShow)
	{
		if (mStartButton == null && TouchManager.Instance != null)
		{
			mStartButton = MyUtilities.FindChildObject(TouchManager.Instance.gameObject, START_BUTTON_NAME);
		}

		if (mStartButton != null && mStartButton.activeSelf != isShow)
		{
			mStartButton.SetActive(isShow);
		}
	}

	void ClearKeys()
	{
		Array.Clear(mPlayerKeys[0], 0, KEY_COUNT);
		Array.Clear(mPlayerKeys[1], 0, KEY_COUNT);
	}

	/// <summary>
	/// Player one's device becomes the current controller; player two's uses its own saved mapping or
	/// else the current one.
	/// </summary>
	void ReadDevice(int playerIndex, InputDevice device)
	{
		ControllerConfig config = ControllerConfig.Instance;
		if (playerIndex == 0 && config.CurrentController.Name != device.Name)
		{
			config.SetController(device.Name);
		}
		ControllerConfig.GameController map = (playerIndex == 0 ? null : config.GetController(device.Name)) ?? config.CurrentController;

		byte[] keys = mPlayerKeys[playerIndex];
		Press(keys, KEY_A, device, map.A);
		Press(keys, KEY_B, device, map.B);
		Press(keys, KEY_C, device, map.C);
		Press(keys, KEY_START, device, map.Start);
		for (int i = 0; i < DIRECTIONS.Length; i++)
		{
			int key = KEY_UP + i % 4;
			// InvertY swaps the stick's up and down.
			if (map.IsReverseY && i >= 4 && i < 6)
			{
				key = KEY_UP * 2 + 1 - key;
			}
			Press(keys, key, device, DIRECTIONS[i]);
		}
	}

	static void Press(byte[] keys, int key, InputDevice device, InputControlType controlType)
	{
		if (device.GetControl(controlType).IsPressed)
		{
			keys[key] = 1;
		}
	}

	static bool WasAnyPressed(InputDevice device)
	{
		bool isPressed = false;
		foreach (InputControlType controlType in CONTROL_TYPES)
		{
			isPressed |= device.GetControl(controlType).WasPressed;
		}
		return isPressed;
	}

	static InputControlType Swap(InputControlType value, InputControlType first, InputControlType second)
	{
		return value == first ? second : value == second ? first : value;
	}
}
