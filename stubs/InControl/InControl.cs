// Stand-in for the InControl input plugin: devices whose control states the host sets, and the touch manager.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace InControl
{
	public enum InputControlType
	{
		None,
		LeftStickUp, LeftStickDown, LeftStickLeft, LeftStickRight, LeftStickButton,
		RightStickUp, RightStickDown, RightStickLeft, RightStickRight, RightStickButton,
		DPadUp, DPadDown, DPadLeft, DPadRight,
		LeftTrigger, RightTrigger, LeftBumper, RightBumper,
		Action1, Action2, Action3, Action4,
		Back, Start, Select, Menu, Home,
		Button0, Button1, Button2, Button3, Button4, Button5, Button6, Button7, Button8, Button9,
		Button10, Button11, Button12, Button13, Button14, Button15, Button16, Button17, Button18, Button19
	}

	public class InputControl
	{
		public readonly InputControlType Target;
		public bool IsPressed { get; private set; }
		public float Value { get { return IsPressed ? 1f : 0f; } }
		int seenFrame = -1;

		public InputControl(InputControlType target) { Target = target; }

		// True during the first frame (Time.frameCount) that reads it after a press.
		public bool WasPressed
		{
			get
			{
				if (!IsPressed) return false;
				if (seenFrame < 0) seenFrame = Time.frameCount;
				return seenFrame == Time.frameCount;
			}
		}

		internal void Set(bool pressed)
		{
			if (pressed && !IsPressed) seenFrame = -1;
			IsPressed = pressed;
		}
	}

	public class InputDevice
	{
		public static readonly InputDevice Null = new InputDevice("None");
		public string Name { get; private set; }
		public readonly List<InputControl> Controls = new List<InputControl>();

		public InputDevice(string name)
		{
			Name = name;
			foreach (InputControlType t in Enum.GetValues(typeof(InputControlType))) Controls.Add(new InputControl(t));
		}

		public InputControl GetControl(InputControlType controlType) { return Controls[(int)controlType]; }

		// Host side: press or release a control; a press makes this the active device.
		public void SetControl(InputControlType type, bool pressed)
		{
			GetControl(type).Set(pressed);
			if (pressed) InputManager.ActiveDevice = this;
		}
	}

	// Host-set devices; ActiveDevice is the last one set or pressed, else the first listed, else InputDevice.Null.
	public static class InputManager
	{
		public static readonly List<InputDevice> Devices = new List<InputDevice>();
		static InputDevice active;

		static InputManager() { EngineHost.Resetting += () => { Devices.Clear(); active = null; }; }

		public static InputDevice ActiveDevice
		{
			get { return active ?? (Devices.Count > 0 ? Devices[0] : InputDevice.Null); }
			set { active = value; }
		}
	}

	// Its touch controls (buttons, d-pad) drive one virtual device; the host touches them via Device.SetControl.
	public class TouchManager : MonoBehaviour
	{
		public static TouchManager Instance { get; private set; }
		public static bool ControlsEnabled { get; set; } = true;
		public static InputDevice Device { get; private set; } = new InputDevice("Touch Device");
		public bool enableControlsOnTouch;

		static TouchManager() { EngineHost.Resetting += () => { ControlsEnabled = true; Device = new InputDevice("Touch Device"); }; }

		void Awake() { Instance = this; }
	}
}
