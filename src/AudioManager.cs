/*
 * Routes audio assets to a playback backend by type. Fabric assets go to a FabricPlaybackManager,
 * through PlayLoop when looping, and classic assets play one randomly picked clip through the base
 * class. The Fabric manager is ticked after the base update, and AdvanceMusic re-posts the current
 * music's Fabric event on the first player's camera.
 */
using UnityEngine;
using TorvoLor.Framework;
using TorvoLor.Core;
using TorvoLor.Adventure;
using TorvoLor.GeneratedCode;

public class AudioManager : BaseAudioManager
{
    /// <summary>
    /// Ticked once per frame from Update below.
    /// </summary>
    private FabricPlaybackManager fabricPlaybackManager = new FabricPlaybackManager();


    protected override void Update()
    {
        base.Update();

        fabricPlaybackManager.Update();
    }

    public void AdvanceMusic()
    {
        // Acts only when the current music is a FabricSoundFader; other music, or no music, is
        // ignored.
        if (_music != null && _music is FabricSoundFader)
        {
            var asset = (_music as FabricSoundFader).asset;

            if(asset != null && BasePlayerView.firstPlayerView != null)
            {
                Fabric.EventManager.Instance.PostEvent(asset.eventName, Fabric.EventAction.PlaySound, BasePlayerView.firstPlayerView.camera);
            }
        }
    }

    /// <summary>
    /// Hides the base Play with the same signature. Fabric sounds receive the object as their
    /// anchor and return an instance. Classic assets play a random clip and return null, so callers
    /// get no handle to stop them.
    /// </summary>
    public new SoundInstance Play(AudioAsset asset, GameObject obj)
    {
        var fabricAsset = asset as FabricAudioAsset;

        if (fabricAsset != null && fabricAsset.isLooping)
        {
            return fabricPlaybackManager.PlayLoop(fabricAsset, obj);
        }
        else if (fabricAsset != null)
        {
            return fabricPlaybackManager.Play(fabricAsset, obj);
        }
        else if (asset is ClassicAudioAsset)
        {
            var classicAsset = asset as ClassicAudioAsset;
            Play(classicAsset.clips.PickRandom(), 1f);
        }

        return null;
    }

    /// <summary>
    /// Uses the same dispatch as the GameObject overload, but Fabric sounds start without an anchor
    /// object.
    /// </summary>
    public override SoundInstance Play(AudioAsset asset, Vector2 pos)
    {
        var fabricAsset = asset as FabricAudioAsset;

        if (fabricAsset != null && fabricAsset.isLooping)
        {
            return fabricPlaybackManager.PlayLoop(fabricAsset);
        }
        else if (asset is FabricAudioAsset)
        {
            return fabricPlaybackManager.Play(asset as FabricAudioAsset);
        }
        else if (asset is ClassicAudioAsset)
        {
            var classicAsset = asset as ClassicAudioAsset;
            Play(classicAsset.clips.PickRandom(), 1f);
        }

        return null;
    }

    public override SoundInstance Play(AudioAsset asset, ITarget2D source)
    {
        var fabricAsset = asset as FabricAudioAsset;

        if (fabricAsset != null && fabricAsset.isLooping)
        {
            return fabricPlaybackManager.PlayLoop(fabricAsset);
        }
        else if (asset is FabricAudioAsset)
        {
            return fabricPlaybackManager.Play(asset as FabricAudioAsset);
        }
        else if (asset is ClassicAudioAsset)
        {
            var classicAsset = asset as ClassicAudioAsset;
            Play(classicAsset.clips.PickRandom(), 1f);
        }

        return null;
    }
}
