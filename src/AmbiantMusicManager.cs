/*
 * Plays in-game music for the current Globals.gameMode on two synced sources and fades between
 * them, alongside a separate menu source. MusicOn picks the clips and restarts both game sources
 * together, with the auxiliary one silent at first. FadeToAuxiliaryChannel and FadeToMainChannel
 * can then crossfade the two while keeping their volumes summing to the main source's starting
 * volume. Every fade is a coroutine stepping every 0.1 s and kept in its own field through
 * StartJob. Starting a fade replaces any fade running in the same slot, and the two opposite
 * crossfades stop each other.
 */
using UnityEngine;
using System.Collections;

public class AmbiantMusicManager : MonoBehaviour {

    public static AmbiantMusicManager instance { get; private set; }

    // Settings
    private float _maxVolume;

    // OST juke box
    public AudioSource _mainAudioSource;
    public AudioSource _auxiliaryAudioSource;
    public AudioSource _menuAudioSource;
    private float _menuMaxVolume = 0.15f;

    public AudioClip _arcadeMusic;
    public AudioClip _survivalNormalLoop;
    public AudioClip _survivalStressLoop;

    Coroutine	_toMainChannel;
    Coroutine	_toAuxiliaryChannel;
    Coroutine	_decreaseGameVolume;
    Coroutine	_increaseMenuVolume;

    void Awake()
    {
        // A second instance removes only this component, leaving its GameObject in place, and the
        // first one stays as instance.
        if (instance != null)
        {
            DestroyImmediate(this);
            return;
        }
        instance = this;

        // Check settings
        if (_mainAudioSource == null || _auxiliaryAudioSource == null)
        {
            Debug.LogError("Missing AudioSource component.");
        }

        // The main source's volume as set before play becomes the ceiling that every game fade
        // uses.
        _maxVolume = _mainAudioSource.volume;
        _auxiliaryAudioSource.volume = 0;
    }

    void Start()
    {
    }

    public void MusicOn()
    {
        // Silences the menu source at once and stops the menu fade-in and game fade-out
        // coroutines, so neither keeps changing volumes after the new music starts.
        ShutdownMenuMusic();
        // Stop Jobs
        StopJob(_increaseMenuVolume);
        StopJob(_decreaseGameVolume);

        // Resetting settings to default
        _mainAudioSource.volume = _maxVolume;

        if (Globals.gameMode == "arcade" || Globals.gameMode == "multiplayer")
        {
            _mainAudioSource.clip = _arcadeMusic;
            _mainAudioSource.loop = false;
            _auxiliaryAudioSource.clip = null;
        }
        else if (Globals.gameMode == "survival")
        {
            _mainAudioSource.clip = _survivalNormalLoop;
            _mainAudioSource.loop = true;
            _auxiliaryAudioSource.clip = _survivalStressLoop;
        }
        else if (Globals.gameMode == "ultimate")
        {
            _mainAudioSource.clip = _survivalNormalLoop;
            _mainAudioSource.loop = true;
            _auxiliaryAudioSource.clip = null;
        }
        else
        {
            _mainAudioSource.loop = false;
            _mainAudioSource.clip = null;
            _auxiliaryAudioSource.clip = null;
        }

        _mainAudioSource.time = 0;
        _mainAudioSource.Play();

        _auxiliaryAudioSource.time = 0;
        // The auxiliary source also restarts from zero time so both sources stay in step; in
        // survival it carries the stress loop.
        _auxiliaryAudioSource.Play();
    }

    public void MusicFadeOut()
    {
        StopJob(_toMainChannel);
        StopJob(_toAuxiliaryChannel);
        StartJob(DecreaseVolume(), ref _decreaseGameVolume);
    }

    IEnumerator DecreaseVolume()
    {
        // Decrease the main and auxiliary audio volumes
        while (_mainAudioSource.volume > 0 || _auxiliaryAudioSource.volume > 0)
        {
            // Scales both volumes by 0.8 every 0.1 s. From full volume a source drops under the 5%
            // cut-off after 14 steps, about 1.4 s, and is then zeroed and stopped.
            _mainAudioSource.volume *= 0.8f;
            _auxiliaryAudioSource.volume *= 0.8f;

            if (_mainAudioSource.volume < _maxVolume * 0.05f)
            {
                _mainAudioSource.volume = 0;
                _mainAudioSource.Stop();
            }

            if (_auxiliaryAudioSource.volume < _maxVolume * 0.05f)
            {
                _auxiliaryAudioSource.volume = 0;
                _auxiliaryAudioSource.Stop();
            }

            yield return new WaitForSeconds(0.1f);
        }
        _decreaseGameVolume = null;
    }

    public void FadeToMainChannel()
    {
        StopJob(_toAuxiliaryChannel);
        StartJob(FadeToMainChannelCoroutine(), ref _toMainChannel);
    }

    IEnumerator FadeToMainChannelCoroutine()
    {
        // Decrease the auxiliary audio volume
        while (_auxiliaryAudioSource.volume > 0)
        {
            _auxiliaryAudioSource.volume *= 0.7f;
            // Main gains whatever the auxiliary loses, so their sum stays at _maxVolume. From full
            // auxiliary volume, 0.7 per step takes 9 steps to cross 5% and snap.
            _mainAudioSource.volume = _maxVolume - _auxiliaryAudioSource.volume;

            if (_auxiliaryAudioSource.volume < _maxVolume * 0.05f)
            {
                _auxiliaryAudioSource.volume = 0;
                _mainAudioSource.volume = _maxVolume;
            }

            yield return new WaitForSeconds(0.1f);
        }
        _toMainChannel = null;
    }

    public void FadeToAuxiliaryChannel()
    {
        StopJob(_toMainChannel);
        StartJob(FadeToAuxiliaryChannelCoroutine(), ref _toAuxiliaryChannel);
    }

    IEnumerator FadeToAuxiliaryChannelCoroutine()
    {
        // Decrease the main audio volume
        while (_mainAudioSource.volume > 0)
        {
            _mainAudioSource.volume *= 0.85f;
            // The same crossfade in the other direction, but slower: 0.85 per step takes 19 steps,
            // about 1.9 s, from full main volume.
            _auxiliaryAudioSource.volume = _maxVolume - _mainAudioSource.volume;

            if (_mainAudioSource.volume < _maxVolume * 0.05f)
            {
                _mainAudioSource.volume = 0;
                _auxiliaryAudioSource.volume = _maxVolume;
            }

            yield return new WaitForSeconds(0.1f);
        }
        _toAuxiliaryChannel = null;
    }

    public void TurnOnMenuMusic()
    {
        StartJob(TurnOnMenuMusicCoroutine(), ref _increaseMenuVolume);
    }

    IEnumerator TurnOnMenuMusicCoroutine()
    {
        while (_menuAudioSource.volume < _menuMaxVolume)
        {
            // Adds a tenth of the menu ceiling per 0.1 s step and clamps it, so from silence the
            // volume reaches 0.15 in about 1 s.
            _menuAudioSource.volume += _menuMaxVolume / 10;
            if (_menuAudioSource.volume > _menuMaxVolume)
            {
                _menuAudioSource.volume = _menuMaxVolume;
            }
            yield return new WaitForSeconds(0.1f);
        }
        _increaseMenuVolume = null;
    }

    public void ShutdownMenuMusic()
    {
        _menuAudioSource.volume = 0;
    }

    void StopJob(Coroutine coroutine_)
    {
        if (null != coroutine_)
        {
            StopCoroutine(coroutine_);
            // Only the parameter is cleared here; the caller's field keeps its reference until
            // StartJob overwrites it or the coroutine nulls it when it finishes.
            coroutine_ = null;
        }
    }

    void StartJob(System.Collections.IEnumerator routine_, ref Coroutine coroutine_)
    {
        StopJob(coroutine_);
        coroutine_ = StartCoroutine(routine_);
    }

}
