/*
 * Plays a pulsing tinted overlay over the screen. The Image is hidden at start and activated while
 * a coroutine fades its alpha from 0 up to _maxTransparency and back, once per flash, then hidden
 * again. FlashScreen(Color) sets the tint first and then delegates. FlashScreen stops the flash
 * stored in _flashScreenCoroutine before starting a new one, so only one animation drives the
 * image at a time.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

// Flashes a huge transparent Image with the
// specified color as its image for the specified
// amount of time.
public class ScreenFlasher : global::Utils.MonoBehaviourSingleton<ScreenFlasher>
{
    [SerializeField] private Image _image;
    [SerializeField, Range(0.01f, 1f)] private float _maxTransparency = 0.15f;
    [SerializeField] private float _flashPeriod = 0.5f;
    [SerializeField] private int _numberOfFlashes = 2;

    private IEnumerator _flashScreenCoroutine;

    private void Start()
    {
        _image.gameObject.SetActive(false);
    }

    public void FlashScreen()
    {
        if (_flashScreenCoroutine != null)
        {
            StopCoroutine(_flashScreenCoroutine);
        }

        _flashScreenCoroutine = FlashScreenCoroutine();
        StartCoroutine(_flashScreenCoroutine);
    }

    public void FlashScreen(Color screenColor)
    {
        _image.color = screenColor;
        FlashScreen();
    }

    private IEnumerator FlashScreenCoroutine()
    {
        _image.gameObject.SetActive(true);

        var halfPeriod = _flashPeriod * 0.5f;
        // Turns frame time into a fraction of one fade, so each fade lasts half a period. For
        // example, a period of 0.5 gives halfPeriod 0.25 and step 4, so one fade takes about 0.25
        // s and one flash about 0.5 s.
        var step = 1f / halfPeriod;

        var imageColor = _image.color;
        // Only alpha is animated; the RGB tint set by FlashScreen(Color) stays as it is.
        imageColor.a = 0f;

        for (var i = 0; i < _numberOfFlashes; i++)
        {
            // fade in
            for (var t = 0f; t < 1f; t += Time.deltaTime * step)
            {
                imageColor.a = Mathf.Lerp(0f, _maxTransparency, t);
                _image.color = imageColor;
                yield return null;
            }

            // fade out
            for (var t = 0f; t < 1f; t += Time.deltaTime * step)
            {
                imageColor.a = Mathf.Lerp(_maxTransparency, 0f, t);
                _image.color = imageColor;
                yield return null;
            }
        }

        _image.gameObject.SetActive(false);
        // Cleared at the end so a later FlashScreen call finds no running flash to stop.
        _flashScreenCoroutine = null;
    }
}
