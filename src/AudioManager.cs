/*
 * Plays music, a looping ambient track and one-shot sound effects through three AudioSources held
 * by a single instance that can survive scene loads. Awake makes the newest instance the singleton
 * and reads the saved music and effects levels from PlayerPrefs. It then creates any source not
 * set in the inspector and registers with PlayerPrefsManager, so later saves of those keys flow
 * into SetGlobalMusicVolume and SetGlobalSoundEffectsVolume. Both levels are static and shared
 * across instances, while the instance's mute flag silences sources until Unmute. FadeOutMusic
 * runs a coroutine that PlayMusic cancels when a new track starts.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AudioManager : MonoBehaviour
{
    #region Fields
    /// <summary>
    /// Backing store for Instance; Awake sets it to whichever AudioManager wakes last.
    /// </summary>
    private static AudioManager _instance;

    [SerializeField]
    private AudioSource _musicAudioSource;

    [SerializeField]
    private AudioSource _ambientAudioSource;

    [SerializeField]
    private AudioSource _soundEffectsAudioSource;

    [SerializeField]
    private bool _doNotDestroyOnLoad = true;

    /// <summary>
    /// Filled by LoadUISounds. An effect whose clip fails to load has no entry, so
    /// PlayUISoundEffect skips it.
    /// </summary>
    private Dictionary<Enums.UISoundEffect, AudioClip> _uiClipsByEnum = new Dictionary<Enums.UISoundEffect, AudioClip>();

    /// <summary>
    /// Static so the level outlives a replaced instance; Awake overwrites both levels from
    /// PlayerPrefs.
    /// </summary>
    private static float _soundEffectsVolume = 1;
    private static float _musicVolume = 1;

    /// <summary>
    /// Set by Mute and cleared by Unmute, so the effects played meanwhile stay silent.
    /// </summary>
    private bool _isMuted;
    #endregion

    #region Properties
    public static AudioManager Instance
    {
        // When no instance exists, this creates a GameObject with an AudioManager. AddComponent
        // runs Awake on the new active object, and Awake assigns _instance before the line below
        // assigns it again.
        get
        {
            if (_instance == null)
            {
                GameObject go = new GameObject("AudioManager");
                _instance = go.AddComponent<AudioManager>();
            }

            return _instance;
        }

        private set { _instance = value; }
    }

    public float MusicVolume
    {
        get
        {
            return _musicVolume;
        }
    }

    public float SoundEffectsVolume
    {
        get
        {
            return _soundEffectsVolume;
        }
    }
    #endregion

    #region Private Methods
    private void Awake()
    {
        // A second AudioManager takes over: the old one's whole GameObject is destroyed and this
        // one becomes the instance, so the copy that wakes last wins.
        if (_instance != this)
        {
            if (_instance != null)
            {
                Destroy(_instance.gameObject);
            }

            _instance = this;
        }

        if (_doNotDestroyOnLoad)
        {
            DontDestroyOnLoad(gameObject);
        }

        // The defaults, 0.5 for music and 1 for effects, apply only when nothing has been saved
        // under these keys.
        _musicVolume = PlayerPrefs.GetFloat("MusicVolume", 0.5f);
        _soundEffectsVolume = PlayerPrefs.GetFloat("SoundEffectsVolume", 1f);

        // The sources must exist before the volume setters below, because those setters only touch
        // non-null sources.
        SetupAudioSources();

        // Saved back first, so the settings menu and the listeners start from these levels, then
        // the settings menu's saves reach the sources.
        SetGlobalMusicVolume(_musicVolume);
        SetGlobalSoundEffectsVolume(_soundEffectsVolume);
        // The explicit cast fixes the delegate type to Action<float>. Each later save of the key
        // calls the setter, which writes the same value back under that key.
        PlayerPrefsManager.AddListener("MusicVolume", (System.Action<float>)SetGlobalMusicVolume);
        PlayerPrefsManager.AddListener("SoundEffectsVolume", (System.Action<float>)SetGlobalSoundEffectsVolume);

        LoadUISounds();
    }

    /// <summary>
    /// A source not set in the inspector is created as a child of this object, so it shares its
    /// lifetime, including DontDestroyOnLoad. The ambient source starts at the effects level, not
    /// the music level.
    /// </summary>
    private void SetupAudioSources()
    {
        if (_musicAudioSource == null)
        {
            GameObject musicSource = new GameObject("MusicAudioSource");
            _musicAudioSource = musicSource.AddComponent<AudioSource>();
            _musicAudioSource.gameObject.transform.parent = gameObject.transform;
        }

        if (_ambientAudioSource == null)
        {
            GameObject ambiantSource = new GameObject("AmbientAudioSource");
            _ambientAudioSource = ambiantSource.AddComponent<AudioSource>();
            _ambientAudioSource.gameObject.transform.parent = gameObject.transform;
        }

        if (_soundEffectsAudioSource == null)
        {
            GameObject soundEffectsSource = new GameObject("SoundEffectsAudioSource");
            _soundEffectsAudioSource = soundEffectsSource.AddComponent<AudioSource>();
            _soundEffectsAudioSource.gameObject.transform.parent = gameObject.transform;
        }

        _soundEffectsAudioSource.volume = _soundEffectsVolume;
        _ambientAudioSource.volume = _soundEffectsVolume;
        _musicAudioSource.volume = _musicVolume;
    }

    private void LoadUISounds()
    {
        // Each enum member's name is a file name under Sounds/GUI. For example, a member named
        // Click loads Sounds/GUI/Click.
        foreach (Enums.UISoundEffect effect in System.Enum.GetValues(typeof(Enums.UISoundEffect)))
        {
            AudioClip clip = SkyVuResources.Instance.Load("Sounds/GUI/" + effect.ToString()) as AudioClip;
            if (clip != null)
            {
                // Dictionary.Add throws on a duplicate key, so this load must run only once per
                // instance, as it does from Awake.
                _uiClipsByEnum.Add(effect, clip);
            }
        }
    }
    #endregion

    #region Public Methods
    /// <summary>
    /// With no source passed in, the clip plays on the shared effects source. PlayOneShot lets
    /// several clips overlap on one source.
    /// </summary>
    public void PlayAudioClip(AudioClip audioClip, float volumeScale = 1, AudioSource audioSource = null)
    {
        if (audioSource == null)
        {
            audioSource = _soundEffectsAudioSource;
        }

        // Resets the source volume on every call (to 0 while muted), so any scale set earlier on a
        // passed-in source is overwritten; per-call loudness only comes from volumeScale.
        audioSource.volume = _isMuted ? 0 : _soundEffectsVolume;
        audioSource.PlayOneShot(audioClip, volumeScale);
    }

    /// <summary>
    /// An enum member with no loaded clip is ignored without error.
    /// </summary>
    public void PlayUISoundEffect(Enums.UISoundEffect effect, float volumeScale = 1)
    {
        if (_uiClipsByEnum.ContainsKey(effect))
        {
            PlayAudioClip(_uiClipsByEnum[effect], volumeScale, null);
        }
    }

    /// <summary>
    /// Stopping the effects source also cuts one-shots started through it, including UI effects.
    /// </summary>
    public void StopSoundEffects()
    {
        if (_soundEffectsAudioSource != null)
        {
            _soundEffectsAudioSource.Stop();
        }
    }

    /// <summary>
    /// soundName is relative to Sounds/, so "Doors/Open" loads Sounds/Doors/Open. A failed load, or
    /// a result that is not an AudioClip, plays nothing.
    /// </summary>
    public void PlayResourceAudioClip(string soundName, float volumeScale = 1, AudioSource audioSource = null)
    {
        AudioClip clip = SkyVuResources.Instance.Load("Sounds/" + soundName) as AudioClip;
        if (clip != null)
        {
            PlayAudioClip(clip, volumeScale, audioSource);
        }
    }

    public AudioClip PlayAudioClipAtPoint(AudioClip audioClip, Vector3 position, float volumeScale = 1)
    {
        if (audioClip != null)
        {
            // PlayClipAtPoint makes a temporary source, so the effects volume (0 while muted) is
            // folded into the scale here.
            AudioSource.PlayClipAtPoint(audioClip, position, _isMuted ? 0 : volumeScale * _soundEffectsVolume);
        }

        // Returns the clip it was given, null included, whether or not it played.
        return audioClip;
    }

    /// <summary>
    /// Replaces whatever ambient clip was playing. The volume is the effects level times the scale,
    /// so 0.8 × 0.5 gives 0.4.
    /// </summary>
    public void PlayAmbientLoop(AudioClip audioClip, float volumeScale = 1)
    {
        _ambientAudioSource.Stop();
        _ambientAudioSource.volume = _soundEffectsVolume * volumeScale;

        _ambientAudioSource.loop = true;
        _ambientAudioSource.clip = audioClip;

        _ambientAudioSource.Play();
    }

    public AudioClip PlayRandomAudioFromList(List<AudioClip> audioClips, AudioSource audioSource, float volumeScale = 1)
    {
        if (audioClips == null || audioClips.Count == 0)
        {
            return null;
        }

        // The int overload of Random.Range excludes its upper bound, so any index from 0 to
        // Count−1 can be picked.
        AudioClip randomClip = audioClips[Random.Range(0, audioClips.Count)];

        PlayAudioClip(randomClip, volumeScale, audioSource);

        return randomClip;
    }

    /// <summary>
    /// Works like the overload above, but each entry carries its own volume scale, which is passed
    /// to PlayAudioClip.
    /// </summary>
    public AudioClip PlayRandomAudioFromList(List<AudioComponent.CustomAudioClip> audioClips, AudioSource audioSource)
    {
        if (audioClips == null || audioClips.Count == 0)
        {
            return null;
        }

        AudioComponent.CustomAudioClip randomClip = audioClips[Random.Range(0, audioClips.Count)];

        PlayAudioClip(randomClip.AudioClip, randomClip.VolumeScale, audioSource);

        return randomClip.AudioClip;
    }

    /// <summary>
    /// The scale multiplies the saved music level and is clamped to 0..1, so 1.5 × 0.5 gives 0.75.
    /// The scale is not stored: PlayMusic, Unmute or a global change reset the volume to the saved
    /// level.
    /// </summary>
    public void SetMusicVolumeScale(float volumePercent)
    {
        if (_musicAudioSource != null)
        {
            _musicAudioSource.volume = Mathf.Clamp(volumePercent * _musicVolume, 0, 1);
        }
    }

    /// <summary>
    /// Stores the level statically, applies it at once to the music source, and saves it under the
    /// key Awake reads.
    /// </summary>
    public void SetGlobalMusicVolume(float volume)
    {
        _musicVolume = volume;

        if (_musicAudioSource != null)
        {
            _musicAudioSource.volume = _musicVolume;
        }

        PlayerPrefs.SetFloat("MusicVolume", _musicVolume);
    }

    /// <summary>
    /// Only the effects source changes here. The ambient source keeps its volume until the next
    /// PlayAmbientLoop or SetAmbientVolumeScale call.
    /// </summary>
    public void SetGlobalSoundEffectsVolume(float volume)
    {
        _soundEffectsVolume = volume;

        if (_soundEffectsAudioSource != null)
        {
            _soundEffectsAudioSource.volume = _soundEffectsVolume;
        }

        PlayerPrefs.SetFloat("SoundEffectsVolume", _soundEffectsVolume);
    }

    /// <summary>
    /// Zeroes the effects and music sources and sets the flag, so later PlayAudioClip and
    /// PlayAudioClipAtPoint calls stay silent. The saved levels are left alone so Unmute can
    /// restore them.
    /// </summary>
    public void Mute()
    {
        _isMuted = true;

        if (_soundEffectsAudioSource != null)
        {
            _soundEffectsAudioSource.volume = 0;
        }

        if (_musicAudioSource != null)
        {
            _musicAudioSource.volume = 0;
        }
    }

    /// <summary>
    /// Restores the saved levels, which drops any scale set earlier through SetMusicVolumeScale.
    /// </summary>
    public void Unmute()
    {
        _isMuted = false;

        if (_soundEffectsAudioSource != null)
        {
            _soundEffectsAudioSource.volume = _soundEffectsVolume;
        }

        if (_musicAudioSource != null)
        {
            _musicAudioSource.volume = _musicVolume;
        }
    }

    /// <summary>
    /// Works like SetMusicVolumeScale but scales the effects level, clamped to 0..1.
    /// </summary>
    public void SetAmbientVolumeScale(float volumePercent)
    {
        if (_ambientAudioSource != null)
        {
            _ambientAudioSource.volume = Mathf.Clamp(volumePercent * _soundEffectsVolume, 0, 1);
        }
    }

    #region Fade Out Music
    /// <summary>
    /// Stops a running fade before starting a new one, so only one coroutine changes the volume.
    /// Starting it by name is what lets StopCoroutine find it by name, here and in PlayMusic.
    /// </summary>
    public void FadeOutMusic(float secondsToFade = 3)
    {
        if (_musicAudioSource != null)
        {
            StopCoroutine("FadeOutMusicRoutine");
            StartCoroutine("FadeOutMusicRoutine", secondsToFade);
        }
    }

    IEnumerator FadeOutMusicRoutine(float secondsToFade = 2)
    {
        float volume = _musicAudioSource.volume;

        if (volume <= 0)
        {
            yield break;
        }

        // The drop per second is the starting volume divided by the duration, so the fade takes
        // about secondsToFade from any start. For example, 0.6 over 3 s falls by 0.2 per second.
        float volumeChangeInterval = volume / secondsToFade;

        while (volume > 0)
        {
            // Scaling by deltaTime ties the fade to elapsed time rather than to frame count. The
            // clamp stops the last step at 0, which ends the loop.
            volume = Mathf.Clamp(volume - volumeChangeInterval * Time.deltaTime, 0, 1);
            _musicAudioSource.volume = volume;
            yield return null;
        }

        // After stopping, the clip is cleared so the same track can be asked for again, and the
        // volume goes back to the saved level so the next track does not start silent.
        _musicAudioSource.Stop();
        _musicAudioSource.clip = null;
        _musicAudioSource.volume = _musicVolume;

        yield return null;
    }
    #endregion

    #region Music Playing
    /// <summary>
    /// resourceName is a full resource path; no Sounds/ prefix is added to it.
    /// </summary>
    public void LoadAndPlayMusic(string resourceName, float volumeScale, bool loop = true)
    {
        AudioClip clip = SkyVuResources.Instance.Load(resourceName) as AudioClip;
        PlayMusic(clip, volumeScale, loop);
    }

    public void LoadAndPlayMusic(string resourceName, bool loop = true)
    {
        AudioClip clip = SkyVuResources.Instance.Load(resourceName) as AudioClip;
        PlayMusic(clip, loop);
    }

    /// <summary>
    /// The scale is applied after PlayMusic, which resets the volume to the saved level. When the
    /// clip is already assigned, PlayMusic does nothing, but the current track is still rescaled.
    /// </summary>
    public void PlayMusic(AudioClip audioClip, float volumeScale, bool loop = true)
    {
        PlayMusic(audioClip, loop);
        SetMusicVolumeScale(volumeScale);
    }
    
    public void PlayMusic(AudioClip audioClip, bool loop = true)
    {
        // Asking for the clip already assigned does nothing, so the track is not restarted and its
        // volume is left as is. A new track ends a running fade-out, which would stop it.
        if (audioClip != null && _musicAudioSource != null && _musicAudioSource.clip != audioClip)
        {
            StopCoroutine("FadeOutMusicRoutine");
            _musicAudioSource.Stop();

            _musicAudioSource.volume = _musicVolume;
            _musicAudioSource.clip = audioClip;
            _musicAudioSource.loop = loop;

            _musicAudioSource.Play();
        }
    }

    /// <summary>
    /// The pitch carries over to later tracks, because PlayMusic does not reset it.
    /// </summary>
    public void SetMusicPitch(float pitch)
    {
        _musicAudioSource.pitch = pitch;
    }
    #endregion
    #endregion
}
