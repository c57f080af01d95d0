/*
 * Each frame, accuracy in the range 0 to 1 drops while any registered affector reports IsReducing
 * and recovers otherwise. The rate comes from the weapon profile, and the crosshair container is
 * scaled between the max and min scale to match.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Controls the scale of the cross hairs.
/// Does not know about different sections from the original game.
/// </summary>
public class CrosshairsController : MonoBehaviour
{
    [SerializeField]
    private Transform _container = null;

    public float Accuracy { get { return _accuracy; } }

    private Vector3 _small;
    private Vector3 _large;
    [SerializeField]
    private float _minScale = 0.5f;
    [SerializeField]
    private float _maxScale = 2f;

    private float _accuracy = 1f;
    /// <summary>
    /// Set by SetProfile from WeaponProfile.Accuracy and used as change per second, so at 1 a full
    /// drop from 1 to 0 takes one second.
    /// </summary>
    private float _accuracyFalloffRate = 1f;

    private List<IAffectsAccuracy> _affectors = new List<IAffectsAccuracy>();
    
    protected void Awake()
    {
        // Both scales are built once in Awake, so later changes to _minScale or _maxScale have no
        // effect.
        _small = Vector3.one * _minScale;
        _large = Vector3.one * _maxScale;
    }

    private void Update()
    {
        HandleAccuracyChanges();
        UpdateAccuracyDisplay();
    }

    public void RegisterAccuracyAffector(IAffectsAccuracy affector)
    {
        _affectors.Add(affector);
    }

    public void UnregisterAccuracyAffector(IAffectsAccuracy affector)
    {
        _affectors.Remove(affector);
    }

    public void SetProfile(WeaponProfile profile)
    {
        _accuracyFalloffRate = profile.Accuracy;
    }

    private void HandleAccuracyChanges()
    {
        bool isReducingAccuracy = false;

        foreach (var affector in _affectors)
        {
            if (affector.IsReducing)
            {
                isReducingAccuracy = true;
                // One reducing affector is enough, so the rest need not be checked.
                break;
            }
        }

        if (isReducingAccuracy)
        {
            _accuracy -= _accuracyFalloffRate * Time.deltaTime;
        }
        else
        {
            _accuracy += _accuracyFalloffRate * Time.deltaTime;
        }

        _accuracy = Mathf.Clamp01(_accuracy);
    }

    private void UpdateAccuracyDisplay()
    {
        // Accuracy 1 gives the small scale and 0 the large one; with the defaults 0.5 and 2, an
        // accuracy of 0.5 gives 2 + (0.5 - 2) * 0.5 = 1.25.
        _container.localScale = Vector3.Lerp(_large, _small, _accuracy);
    }
}
