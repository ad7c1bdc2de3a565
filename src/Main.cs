/*
 * Acts as the game's entry point. It wires InControl-based gamepad input, caches the child
 * AudioManager for static access, and stops a marked Fabric sound before each level's data loads.
 */
using UnityEngine;
using TorvoLor.Framework;
using TorvoLor.Core;
using TorvoLor.Adventure;
using TorvoLor.GeneratedCode;
using Fabric;
using UnityEngine.SceneManagement;

public class Main : AdventureMain
{
    /// <summary>
    /// Stays null until Init finds an AudioManager child while an AdventureMain instance exists.
    /// </summary>
    static AudioManager _audioManager = null;

    public static AudioManager AudioManager
    {
        get
        {
            return _audioManager;
        }
    }
    
    public static FabricSoundInstance stopSoundInstanceAtLevelEnd;

    protected override IGamepadInput CreateGamepadInput()
    {
        // A null device makes the adapter follow the active InControl device.
        return new InControlAdapter(null);
    }

    protected override IGamepadManager CreateGamepadManager()
    {
        return new InControlAdapterManager();
    }

    protected override bool Init()
    {
        if (AdventureMain.Instance != null)
            _audioManager = GetComponentInChildren<AudioManager>();

        return base.Init();
    }

    protected override void LoadLevelData()
    {
        if (stopSoundInstanceAtLevelEnd != null)
        {
            stopSoundInstanceAtLevelEnd.Stop();
            stopSoundInstanceAtLevelEnd = null;
        }

        base.LoadLevelData();
    }
}
