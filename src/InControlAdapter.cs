/*
 * Adapts an InControl input device to the framework's IGamepadInput interface. Each property reads
 * the device anew on every access. When the adapter is built with null, it follows
 * InputManager.ActiveDevice, so it tracks whichever device InControl currently reports as active
 * instead of one fixed pad. IsPressed properties report the held state, and WasPressed properties
 * report the press on the frame it happens.
 */
using InControl;
using UnityEngine;
using TorvoLor.Framework;

public class InControlAdapter : IGamepadInput
{
	/// <summary>
	/// Null means follow the active device; this is set once at construction.
	/// </summary>
	private InputDevice _device;
	
	public InControlAdapter(InputDevice device)
	{
		_device = device;
	}
	
	protected InputDevice device
	{
		get
		{
			// Re-evaluated on each access, so a null-device adapter switches as soon as
			// InControl's active device changes.
			return _device != null ? _device : InputManager.ActiveDevice;
		}
	}

	public bool hasDirection
	{
		get
		{
			// Exact comparison with zero, so any non-zero direction counts.
			return device.Direction.Vector != Vector2.zero;
		}
	}
	
	public bool directionChanged
	{
		get
		{
			return device.Direction.HasChanged;
		}
	}
	
	public Vector2 leftStickDirection
	{
		get
		{
			return device.LeftStick.Vector;
		}
	}
	
	public float horizontal
	{
		get
		{
			return device.Direction.X;
		}
	}
	
	public float vertical
	{
		get
		{
			return device.Direction.Y;
		}
	}
	
	public bool leftWasPressed
	{
		get
		{
			return device.Direction.Left.WasPressed;
		}
	}
	
	public bool downWasPressed
	{
		get
		{
			return device.Direction.Down.WasPressed;
		}
	}
	
	public bool rightWasPressed
	{
		get
		{
			return device.Direction.Right.WasPressed;
		}
	}
	
	public bool upWasPressed
	{
		get
		{
			return device.Direction.Up.WasPressed;
		}
	}

    public bool hasRightStickDirection
	{
		get
		{
			// Same exact zero test as hasDirection, applied to the right stick.
			return device.RightStick.Vector != Vector2.zero;
		}
	}
	
	public Vector2 rightStickDirection
	{
		get
		{
			return device.RightStick.Vector;
		}
	}

	
	public bool anyButtonIsPressed
	{
		get
		{
			return device.AnyButtonIsPressed;
		}
	}

    public bool anyButtonWasPressed
	{
		get
		{
			return device.AnyButtonWasPressed;
		}
	}
	
	/// <summary>
	/// Maps to the device's Command control and reports only the press, not whether it is held.
	/// </summary>
	public bool menuButton
	{
		get
		{
			return device.CommandWasPressed;
		}
	}
	
	public bool action1IsPressed
	{
		get
		{
			return device.Action1.IsPressed;
		}
	}
	
	public bool action1WasPressed
	{
		get
		{
			return device.Action1.WasPressed;
		}
	}
	
	public bool action2IsPressed
	{
		get
		{
			return device.Action2.IsPressed;
		}
	}
	
	public bool action2WasPressed
	{
		get
		{
			return device.Action2.WasPressed;
		}
	}

	public bool action3IsPressed
	{
		get
		{
			return device.Action3.IsPressed;
		}
	}
	
	public bool action3WasPressed
	{
		get
		{
			return device.Action3.WasPressed;
		}
	}

	public bool action4IsPressed
	{
		get
		{
			return device.Action4.IsPressed;
		}
	}
	
	public bool action4WasPressed
	{
		get
		{
			return device.Action4.WasPressed;
		}
	}
	
	public bool dpadLeftWasPressed
	{
		get
		{
			return device.DPad.Left.WasPressed;
		}
	}
	
	public bool dpadRightWasPressed
	{
		get
		{
			return device.DPad.Right.WasPressed;
		}
	}
	
	public bool dpadUpWasPressed
	{
		get
		{
            // Up and down D-pad presses are looked up through GetControl and checked for null,
            // unlike left and right, which use the DPad property. A missing control reads as not
            // pressed.
            var control = device.GetControl(InputControlType.DPadUp);
            if (control != null && control.WasPressed)
                return true;
            return false;
		}
	}
	
	public bool dpadDownWasPressed
	{
		get
		{
            var control = device.GetControl(InputControlType.DPadDown);
            if (control != null && control.WasPressed)
                return true;
            return false;
		}
	}

    public bool leftBumperIsPressed
    {
        get
        {
            return device.LeftBumper.IsPressed;
        }
    }

    public bool leftBumperWasPressed
    {
        get
        {
            return device.LeftBumper.WasPressed;
        }
    }

    public bool rightBumperIsPressed
    {
        get
        {
            return device.RightBumper.IsPressed;
        }
    }

    public bool rightBumperWasPressed
    {
        get
        {
            return device.RightBumper.WasPressed;
        }
    }

    public bool leftTriggerIsPressed
    {
        get
        {
            return device.LeftTrigger.IsPressed;
        }
    }

    public bool leftTriggerWasPressed
    {
        get
        {
            return device.LeftTrigger.WasPressed;
        }
    }

    public bool rightTriggerIsPressed
    {
        get
        {
            return device.RightTrigger.IsPressed;
        }
    }

    public bool rightTriggerWasPressed
    {
        get
        {
            return device.RightTrigger.WasPressed;
        }
    }

    public bool isAttached
	{
		get
		{
			return device.IsAttached;
		}
	}

    /// <summary>
    /// Acts on whichever device the getter resolves, so a null-device adapter stops vibration on
    /// the active device.
    /// </summary>
    public void StopVibration()
    {
        device.StopVibration();
    }
}
