/*
 * A SoundInstance that posts a Fabric event when constructed and tracks it through the states
 * Playing, FadingOut and Finished. The event is posted on the given GameObject or, when none is
 * given, on the first player view's audio center. Update asks Fabric whether the event is still
 * active. Once it is not, the instance is marked finished, drops its target subscription, and
 * raises soundFinished, which FabricPlaybackManager uses to release it. An asset flagged
 * stopAtLevelEnd registers the instance with Main at construction.
 */
using UnityEngine;
using TorvoLor.Framework;
using TorvoLor.Core;
using TorvoLor.Adventure;
using Fabric;

public class FabricSoundInstance : SoundInstance
{
    public delegate void SoundInstanceDelegate(FabricSoundInstance soundInstance);
    public event SoundInstanceDelegate soundFinished;

    public override bool isPlaying
    {
        // A FadingOut instance reports not playing, although it stays with the manager until
        // Update finds its event inactive.
        get { return _state == PlayingState.Playing; }
    }

    ITarget2D _target;

    /// <summary>
    /// Assigning a target subscribes to it, so the sound stops when the target becomes invalid.
    /// </summary>
    public ITarget2D target
    {
        get { return _target; }
        set
        {
            if (_target != null)
                _target.becomesInvalid -= TargetBecomesInvalid;
            _target = value;
            if (_target != null)
                _target.becomesInvalid += TargetBecomesInvalid;
        }
    }

    private enum PlayingState
    {
        Playing = 0,
        FadingOut,
        Finished
    }

    /// <summary>
    /// Starts as Playing, the enum's zero value, because fields default to zero.
    /// </summary>
    private PlayingState _state;
    private GameObject _targetGameObject;

    protected GameObject targetGameObject
    {
        get
        {
            if (_targetGameObject != null)
            {
                return _targetGameObject;
            }
            // Fallback target: the first player view's audio center, looked up again on every
            // access.
            return BasePlayerView.firstPlayerView.audioStandardCenter.gameObject;
        }
    }

    private FabricAudioAsset _asset;

    public FabricSoundInstance(FabricAudioAsset asset, GameObject target)
    {
        _asset = asset;
        _targetGameObject = target;
        Play();

        if (_asset != null && _asset.stopAtLevelEnd)
        {
            Main.stopSoundInstanceAtLevelEnd = this;
        }
    }

    public FabricSoundInstance(FabricAudioAsset asset)
    {
        _asset = asset;
        Play();

        if (_asset != null && _asset.stopAtLevelEnd)
        {
            Main.stopSoundInstanceAtLevelEnd = this;
        }
    }

    public string eventName 
    {
        get { return _asset.eventName; }
    }


    public override bool isLoop
    {
        get { return _asset.isLooping; }
    }

    public void Update()
    {
        // Once the event is inactive, this raises soundFinished; the manager then removes the
        // instance, so later frames do not call it again.
        if(!EventManager.Instance.IsEventActive(eventName, targetGameObject))
        {
            OnSoundFinished();
        }
    }

    public override void Play()
    {
        Init ();
        if(EventManager.Instance != null)
        {
            EventManager.Instance.PostEvent(eventName, EventAction.PlaySound, targetGameObject);
        }
    }

    public override void Stop()
    {
        // Only a Playing instance posts the stop event; repeated calls do nothing once it is
        // FadingOut or Finished.
        if (_state == PlayingState.Playing)
        {
            if (target != null)
            {
                target.becomesInvalid -= TargetBecomesInvalid;
                target = null;
            }
            EventManager.Instance.PostEvent(eventName, EventAction.StopSound, targetGameObject);
            _state = PlayingState.FadingOut;
        }
    }

    void Init()
    {

    }

    void OnSoundFinished()
    {
        _state = PlayingState.Finished;

        if (target != null)
        {
            target.becomesInvalid -= TargetBecomesInvalid;
            target = null;
        }

        if (soundFinished != null)
        {
            soundFinished(this);
        }
    }

    void TargetBecomesInvalid()
    {
        target.becomesInvalid -= TargetBecomesInvalid;
        target = null;
        Stop();
    }
}
