/*
 * Drives a rain effect from a fader that is ticked in Update. The fader's amplitude sets a screen
 * vignette's color, the spawn rate and alpha of a rain SpawnArea found by name, and a Fabric
 * global Rain parameter. Starting rain finds the area, restarts the rain sound and fades in. When
 * a fade-out ends or a new scene loads, everything resets to normal at once.
 */
using System;
using System.Linq;
using TorvoLor.Adventure;
using TorvoLor.AdventureCore;
using TorvoLor.Framework;
using TorvoLor.Core;
using TorvoLor.GeneratedCode;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class WeatherSimulation : BaseWeatherSimulation
{
    public enum WeatherType
    {
        Normal,
        Rain
    }

	WeatherType _weather;

    BaseFader fader = new BaseFader();

    [SerializeField]
    Image _weatherVignette;

    [SerializeField]
    Color _maxWeatherColor;

    [SerializeField]
    AudioAsset _rainSound;

    SpawnArea _rainArea;

    SoundInstance _rainingSoundInstance;

    public bool hasWeather
    {
        get
        {
            return _weather != WeatherType.Normal;
        }
    }

    public override void Init(CameraSmoothFollow2D cameraController)
    {
        // Starts fully clear, and each later scene load resets any active weather.
        UpdateState(0);

        SceneManager.sceneLoaded += SceneWasLoaded;
    }

    void SceneWasLoaded(Scene scene, LoadSceneMode sceneMode)
    {
        if (hasWeather)
        {
            StopWeatherNow();
        }
    }

    public void StartRaining(float fadeInDuration)
    {
        // Looks for a SpawnArea whose name contains "rain" in any letter case. If none is found,
        // the vignette and the sound still run.
        _rainArea = GameObjectUtilities.FindObjectOfType<SpawnArea>((x) => { return x.name.ToLower().Contains("rain"); }, false);

        // A rain sound still playing from an earlier start is stopped before it is replaced.
        if (_rainingSoundInstance != null)
            _rainingSoundInstance.Stop();
        _rainingSoundInstance = MainBase.BaseAudioManager.Play(_rainSound);

        StartWeather(WeatherType.Rain, fadeInDuration);
    }

	public void StartWeather(WeatherType type, float fadeDuration)
    {
        // hasWeather becomes true here, which lets Update apply the fader's amplitude.
        _weather = type; 

		fader.fadeDuration = fadeDuration;
        fader.fadeOutDuration = fadeDuration;
        fader.Show();
	}

	public void StopWeather(float fadeOutDuration)
	{
		fader.fadeOutDuration = fadeOutDuration;
        fader.Hide();
	}

	void StopWeatherNow()
	{
        if(_rainingSoundInstance != null)
        {
            _rainingSoundInstance.Stop();
            _rainingSoundInstance = null;
        }

		fader.HideNow();

        UpdateState(0);
		_weather = WeatherType.Normal;
	}

	void Update()
	{
        fader.Update();

		if (hasWeather)
		{
            // Once a fade-out finishes, the weather type resets, so later frames skip this branch.
            if (fader.isHidden)
			{
				StopWeatherNow();
			}
			else
			{
				UpdateState(fader.amplitude);
			}
		}

        if (fader == null)
            SetRainAudioStrength(0);
        else
            SetRainAudioStrength(fader.amplitude);
	}

    void SetRainAudioStrength(float strength)
    {
        // The parameter is sent every frame while the type is rain, even when the amplitude has
        // not changed.
        if(_weather == WeatherType.Rain)
        {
            Fabric.EventManager.Instance.SetGlobalParameter("Rain", strength);
        }
    }

    void UpdateState(float amount)
    {
        // An amount of 0.5 with a color alpha of 0.8 gives a vignette alpha of 0.4, rain rates of
        // 100 per second and an alpha range of 0.1 to 0.5.
        var amountWithAlpha = amount * _maxWeatherColor.a;

        if (_weatherVignette != null)
            _weatherVignette.color = _maxWeatherColor.WithAlpha(amountWithAlpha);

        if (_rainArea != null)
        {
            _rainArea.spawnPerSecondFrom = Mathf.Lerp (0, 200, amount);
            _rainArea.spawnPerSecondTo = Mathf.Lerp (0, 200, amount);
            _rainArea.alphaFrom = Mathf.Lerp (0, 0.2f, amount);
            _rainArea.alphaTo = Mathf.Lerp (0, 1, amount);
        }
    }
}
