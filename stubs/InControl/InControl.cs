// Small working replacement for the InControl input library: devices, their controls and their attaching.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace InControl
{
	public enum InputControlType
	{
		DPadUp,
		DPadDown,
		DPadLeft,
		DPadRight,
		Action1,
		Action2,
		Action3,
		Action4,
		LeftBumper,
		RightBumper,
		LeftTrigger,
		RightTrigger,
		Command
	}

	public class InputControl
	{
		public bool IsPressed { get; private set; }
		public bool WasPressed { get; private set; }

		// Takes the control's state for this frame: it was pressed only in the frame it went down.
		public void UpdateWithState(bool state)
		{
			WasPressed = state && !IsPressed;
			IsPressed = state;
		}
	}

	public class TwoAxisInputControl
	{
		public readonly InputControl Left = new InputControl(), Right = new InputControl(), Up = new InputControl(), Down = new InputControl();

		public Vector2 Vector { get; private set; }
		public bool HasChanged { get; private set; }
		public float X { get { return Vector.x; } }
		public float Y { get { return Vector.y; } }

		// Takes the axes' values for this frame; a direction counts as pressed past half way.
		public void UpdateWithAxes(float x, float y)
		{
			var vector = new Vector2(x, y);
			HasChanged = vector != Vector;
			Vector = vector;
			Left.UpdateWithState(x < -0.5f);
			Right.UpdateWithState(x > 0.5f);
			Up.UpdateWithState(y > 0.5f);
			Down.UpdateWithState(y < -0.5f);
		}
	}

	public class InputDevice
	{
		public readonly TwoAxisInputControl LeftStick = new TwoAxisInputControl(), RightStick = new TwoAxisInputControl(), DPad = new TwoAxisInputControl(), Direction = new TwoAxisInputControl();
		public readonly InputControl Action1 = new InputControl(), Action2 = new InputControl(), Action3 = new InputControl(), Action4 = new InputControl(), LeftBumper = new InputControl(), RightBumper = new InputControl(), LeftTrigger = new InputControl(), RightTrigger = new InputControl(), Command = new InputControl();
		public bool IsAttached { get; internal set; }
		public float vibration;

		InputControl[] buttons { get { return new[] { Action1, Action2, Action3, Action4, LeftBumper, RightBumper, LeftTrigger, RightTrigger, Command }; } }
		public bool AnyButtonIsPressed { get { return buttons.Any(b => b.IsPressed); } }
		public bool AnyButtonWasPressed { get { return buttons.Any(b => b.WasPressed); } }
		public bool CommandWasPressed { get { return Command.WasPressed; } }

		// The d-pad's directions, or the button of that name.
		public InputControl GetControl(InputControlType type)
		{
			switch (type)
			{
				case InputControlType.DPadUp: return DPad.Up;
				case InputControlType.DPadDown: return DPad.Down;
				case InputControlType.DPadLeft: return DPad.Left;
				case InputControlType.DPadRight: return DPad.Right;
				default: return (InputControl)GetType().GetField(type.ToString()).GetValue(this);
			}
		}

		// Ends the frame's update: the direction follows the left stick, else the d-pad.
		public void Commit()
		{
			var dpad = new Vector2((DPad.Right.IsPressed ? 1 : 0) - (DPad.Left.IsPressed ? 1 : 0), (DPad.Up.IsPressed ? 1 : 0) - (DPad.Down.IsPressed ? 1 : 0));
			var vector = LeftStick.Vector != Vector2.zero ? LeftStick.Vector : dpad;
			Direction.UpdateWithAxes(vector.x, vector.y);
		}

		public void StopVibration()
		{
			vibration = 0;
		}
	}

	public static class InputManager
	{
		static readonly List<InputDevice> _devices = new List<InputDevice>();
		static readonly InputDevice _noDevice = new InputDevice();

		public static event Action<InputDevice> OnDeviceAttached;
		public static event Action<InputDevice> OnDeviceDetached;

		// The device last attached, or one that reads nothing when none is.
		public static InputDevice ActiveDevice { get { return _devices.LastOrDefault() ?? _noDevice; } }

		public static void AttachDevice(InputDevice device)
		{
			device.IsAttached = true;
			_devices.Add(device);
			OnDeviceAttached?.Invoke(device);
		}

		public static void DetachDevice(InputDevice device)
		{
			device.IsAttached = false;
			_devices.Remove(device);
			OnDeviceDetached?.Invoke(device);
		}
	}
}
