/*
 * Keeps the sound instances it starts in a list until each one reports that it has finished. Play
 * and PlayLoop create an instance, which posts its event at once, then register it and hand it
 * back. Update must be called each frame by the owner; it polls every instance so that finished
 * ones can remove themselves.
 */
using UnityEngine;
using System.Collections.Generic;
using TorvoLor.Core;
using Fabric;

public class FabricPlaybackManager
{
    private List<FabricSoundInstance> _soundInstances = new List<FabricSoundInstance>();

    public FabricPlaybackManager()
    {

    }

    public void Update()
    {
        // Iterates backwards because an instance's Update may raise soundFinished, which removes
        // that instance from the list during the loop.
        for(int i = _soundInstances.Count - 1; i >= 0; --i)
        {
            _soundInstances[i].Update();
        }
    }

    public FabricSoundInstance Play(FabricAudioAsset asset)
    {
        // Play returns null for an asset without an event name; the PlayLoop variants skip this
        // check.
        if (string.IsNullOrEmpty(asset.eventName))
        {
            return null;
        }

        var soundInstance = new FabricSoundInstance(asset);
        AddSoundInstance(soundInstance);
        return soundInstance;
    }

    public FabricSoundInstance Play(FabricAudioAsset asset, GameObject gameObject)
    {
        if (string.IsNullOrEmpty(asset.eventName))
        {
            return null;
        }

        var soundInstance = new FabricSoundInstance(asset, gameObject);
        AddSoundInstance(soundInstance);
        return soundInstance;
    }

    public FabricSoundInstance PlayLoop(FabricAudioAsset asset)
    {
        var soundInstance = new FabricSoundInstance(asset);
        AddSoundInstance(soundInstance);
        return soundInstance;
    }

    public FabricSoundInstance PlayLoop(FabricAudioAsset asset, GameObject gameObject)
    {
        var soundInstance = new FabricSoundInstance(asset, gameObject);
        AddSoundInstance(soundInstance);
        return soundInstance;
    }

    private void AddSoundInstance(FabricSoundInstance soundInstance)
    {
        _soundInstances.Add(soundInstance);
        // The manager subscribes here and unsubscribes in SoundInstanceFinished, so each instance
        // is released once it finishes.
        soundInstance.soundFinished += SoundInstanceFinished;
    }

    private void SoundInstanceFinished(FabricSoundInstance soundInstance)
    {
        soundInstance.soundFinished -= SoundInstanceFinished;

        if (_soundInstances.Contains(soundInstance))
        {
            _soundInstances.Remove(soundInstance);
        }
    }
}
