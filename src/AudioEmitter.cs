/*
 * Plays one audio asset on its game object while the scene element is shown and stops it when
 * hidden, keeping at most one sound instance alive. The chosen asset also round-trips through
 * level-editor JSON by its unique id, which is resolved back through the base audio manager.
 */
using System;
using TorvoLor.Framework;
using TorvoLor.Core;
using TorvoLor.GeneratedCode;
using UnityEngine;
using TorvoLor.Adventure;

[IncludeInAssetList]
public class AudioEmitter : FadeInFadeOutSceneBase, IHasCustomLevelEditorData
{
    [SerializeField]
    [CustomAssetReference]
    AudioAsset _audioAsset;

    SoundInstance _soundInstance;

    bool _wasToggled;

    protected override void Init()
    {
        base.Init();

        if (!_wasToggled)
            Play();
    }

    protected override void OnShow()
    {
        Play();
    }

    protected override void OnHide()
    {
        Stop();
    }

    /// <summary>
    /// The null check means repeated calls, for example from Init and then OnShow, start only one
    /// instance.
    /// </summary>
    void Play()
    {
        if (_soundInstance == null)
            _soundInstance = Main.AudioManager.Play(_audioAsset, gameObject);
    }

    void Stop()
    {
        if (_soundInstance != null)
        {
            _soundInstance.Stop();
            // Clearing the reference lets the next Play start a fresh instance.
            _soundInstance = null;
        }
    }

    [Serializable]
    public class AudioZoneSerialized
    {
        public string audioAssetId;
    }

    public string GetCustomLevelEditorData()
    {
        var data = new AudioZoneSerialized();

        if (_audioAsset != null)
        {
            data.audioAssetId = _audioAsset.uniqueId;
        }

        return JsonUtility.ToJson(data);
    }

    public void ApplyCustomLevelEditorData(string jsonData)
    {
        var data = JsonUtility.FromJson<AudioZoneSerialized>(jsonData);

        _audioAsset = MainBase.BaseAudioManager.GetAudioAsset(data.audioAssetId);
    }

    protected override void ApplyAmplitude(float amplitude)
    {

    }
}
