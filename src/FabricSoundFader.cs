/*
 * A BaseSoundFader that plays a FabricAudioAsset by posting its event on the first player view's
 * camera. Play posts at once, whatever the loop argument. Stop starts the asset's postAudio
 * through the audio manager if the asset has one, posts the stop event, and destroys the fader
 * when _removeAfterPlaying is set. SetVolume does nothing, and disabling a playing fader stops it.
 */
using UnityEngine;
using TorvoLor.Framework;
using TorvoLor.Core;
using TorvoLor.Adventure;
using Fabric;

public class FabricSoundFader : BaseSoundFader
{
    private FabricAudioAsset _asset;

    public FabricSoundFader()
    {
    }

    public FabricAudioAsset asset
    {
        get { return _asset; }
    }

    string eventName
    {
        get
        {
            return asset.eventName;
        }
    }

    /// <summary>
    /// SetAsset must be called before Play or Stop, because the event name is read from the asset;
    /// the asset's GetSoundFader does this.
    /// </summary>
    public void SetAsset(FabricAudioAsset asset)
    {
        _asset = asset;
    }

    public override void Load()
    {
    }

    public override void Play(bool loop = true)
    {
        PlayNow();
    }

    void PlayNow()
    {
        EventManager.Instance.PostEvent(eventName, EventAction.PlaySound, BasePlayerView.firstPlayerView.camera);
        SetVolume(0);
        _isPlaying = true;
        _hasPlayed = true;
    }

    public override void Stop()
    {
        if (_isPlaying)
        {
            if (Main.AudioManager != null)
            {
                if(asset.postAudio)
                {
                    // The post audio follows the fader, so it is left to play on.
                    Main.AudioManager.Play(asset.postAudio);
                }
            }

            StopNow();
        }
    }

    void StopNow()
    {
        // The stop event is only posted while the camera and Fabric's event manager still exist,
        // since this also runs through OnDisable.
        if (BasePlayerView.firstPlayerView != null && BasePlayerView.firstPlayerView.camera != null && EventManager.Instance != null)
        {
            EventManager.Instance.PostEvent(eventName, EventAction.StopSound, BasePlayerView.firstPlayerView.camera);
        }

        _isPlaying = false;

        if (_removeAfterPlaying)
        {
            DestroyThis();
        }
    }

    public override bool IsPlaying
    {
        get { return _isPlaying; }
    }

    public override bool IsAsset(AudioAsset asset)
    {
        // Matches by reference against this fader's asset; a null argument never matches.
        return asset != null && asset == this.asset;
    }

    protected override void SetVolume(float volume)
    {

    }

    void OnDisable()
    {
        if(IsPlaying)
        {
            Stop();
        }
    }
}
