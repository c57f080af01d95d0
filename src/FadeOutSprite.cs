using System.Collections;
using UnityEngine;

/// <summary>
/// Fades a sprite to fully transparent every time the object is enabled
/// </summary>
public class FadeOutSprite : MonoBehaviour
{
  [SerializeField] private SpriteRenderer _spriteRenderer;
  [SerializeField] private float _duration;

  private Color _initialColor;
  private Color _fadeOutColor;

  private void Awake()
  {
    // Captured once, so every enable restarts from the colour the sprite had at Awake.
    _initialColor = _spriteRenderer.color;
    _fadeOutColor = new Color(_spriteRenderer.color.r, _spriteRenderer.color.g, _spriteRenderer.color.b, 0f);
  }

  private void OnEnable()
  {
    _spriteRenderer.color = _initialColor;
    StartCoroutine(FadeOut());
  }

  /// <summary>
  /// Blend the sprite color towards transparent over the duration
  /// </summary>
  private IEnumerator FadeOut()
  {
    var startTime = Time.time;
    var progress = 0f;

    while (progress < 1f)
    {
      // Example: duration 2s with 0.5s elapsed gives 0.25; Lerp clamps, so the last frame lands at
      // alpha 0.
      progress = (Time.time - startTime) / _duration;
      _spriteRenderer.color = Color.Lerp(_initialColor, _fadeOutColor, progress);
      yield return null;
    }
  }

  private void Reset()
  {
    _spriteRenderer = GetComponentInChildren<SpriteRenderer>();
  }
}
