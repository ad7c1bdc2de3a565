/*
 * Relays InControl's static attach and detach events through the framework's gamepad manager
 * interface, wrapping each InputDevice in an InControlAdapterDevice. Events are relayed only after
 * Init subscribes. GetGamepadInput turns a wrapped device back into an InControlAdapter bound to
 * that specific device.
 */
using System;
using InControl;
using UnityEngine;
using TorvoLor.Framework;

public class InControlAdapterManager : IGamepadManager
{
    public event Action<IGamepadDevice> OnDeviceAttached;
    public event Action<IGamepadDevice> OnDeviceDetached;

    public class InControlAdapterDevice : IGamepadDevice
    {
        public InputDevice device;

        public InControlAdapterDevice(InputDevice device)
        {
            this.device = device;
        }
    }

    public void Init()
    {
        InputManager.OnDeviceAttached += InputManager_OnDeviceAttached;
        InputManager.OnDeviceDetached += InputManager_OnDeviceDetached;
    }

    void InputManager_OnDeviceDetached(InputDevice device)
    {
        // Each event creates a new wrapper, so two wrappers for the same device are different
        // objects.
        if (OnDeviceDetached != null)
            OnDeviceDetached(new InControlAdapterDevice(device));
    }

    void InputManager_OnDeviceAttached(InputDevice device)
    {
        if (OnDeviceAttached != null)
            OnDeviceAttached(new InControlAdapterDevice(device));
    }

    public IGamepadInput GetGamepadInput(IGamepadDevice device)
    {
        var adapter = device as InControlAdapterDevice;
        if (adapter != null)
            return new InControlAdapter(adapter.device);

        return null;
    }
}
