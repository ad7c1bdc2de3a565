/*
 * An audio asset that names a Fabric event and hands out a fader to play it. It also carries an
 * optional follow-up asset that the fader starts on stop, and a flag that makes sound instances
 * register themselves for stopping at level end.
 */
using UnityEngine;
using TorvoLor.Framework;
using TorvoLor.Core;

public class FabricAudioAsset : TorvoLor.Framework.AudioAsset
{
    public string eventName;
    Fabric.EventInfo _eventInfo;

    [SerializeField]
    private TorvoLor.Framework.AudioAsset _postAudio;

    [SerializeField]
    private bool _stopAtLevelEnd;

    public FabricAudioAsset()
    {
    }

    public TorvoLor.Framework.AudioAsset postAudio
    {
        get { return _postAudio; }
    }

    public bool stopAtLevelEnd
    {
        get { return _stopAtLevelEnd; }
    }

    public override BaseSoundFader GetSoundFader()
    {
		// The fader object is named after this asset's string form.
		string gameObjectName = "SoundFader_" + this;
		var fader = GameObjectFactory.NewGameObject<FabricSoundFader>(gameObjectName);
        fader.SetAsset(this);
        return fader;
    }

}
