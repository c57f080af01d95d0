using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays one clip, picked at random from its list, through AudioManager at the effects volume,
/// each with its own volume scale.
/// </summary>
public class AudioComponent : MonoBehaviour
{
    /// <summary>
    /// A clip with the scale it plays at (1 is the effects volume itself).
    /// </summary>
    [Serializable]
    public class CustomAudioClip
    {
        public AudioClip AudioClip;
        public float VolumeScale = 1f;
    }

    #region Fields
    [SerializeField]
    private List<CustomAudioClip> _audioClips = new List<CustomAudioClip>();

    /// <summary>
    /// The source to play on; AudioManager's effects source when none is set.
    /// </summary>
    [SerializeField]
    private AudioSource _audioSource = null;

    [SerializeField]
    private bool _playOnStart = false;
    #endregion

    #region MonoBehaviour Callbacks
    private void Start()
    {
        if (_playOnStart)
        {
            Play();
        }
    }
    #endregion

    #region Public Methods
    /// <summary>
    /// Returns the clip played, or null when the list is empty.
    /// </summary>
    public AudioClip Play()
    {
        return AudioManager.Instance.PlayRandomAudioFromList(_audioClips, _audioSource);
    }
    #endregion
}
