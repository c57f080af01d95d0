/*
 * Singleton that fades a full-screen Image's alpha, toward 0 with FadeIn and toward 1 with
 * FadeOut, stopping any fade in progress first. BlackOut and WhiteIn set the alpha instantly.
 * Setting FadeInOnSceneLoad makes the next loaded scene trigger a single fade in, after which the
 * flag clears.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Utils;

public class ScreenFaderController : MonoBehaviourSingleton<ScreenFaderController>
{
    [SerializeField] private Image _fader = default;

    public bool FadeInOnSceneLoad;

    private IEnumerator _fadeRoutine;

    private float _alpha
    {
        get { return _fader.color.a; }
        set
        {
            SetFadeAlpha(value);
        }
    }

    protected override void Awake()
    {
        SceneManager.sceneLoaded += SceneLoaded;
        base.Awake();
    }

    protected override void OnDestroy()
    {
        SceneManager.sceneLoaded -= SceneLoaded;
        base.OnDestroy();
    }

    private void SceneLoaded(Scene scene, LoadSceneMode mode)
    {
        if(FadeInOnSceneLoad)
        {
            FadeInOnSceneLoad = false;
            FadeIn();
        }
    }

    /// <summary>
    /// Stops any running fade, stores the new Fade enumerator in _fadeRoutine and yields it, so a
    /// caller can wait for the fade to finish.
    /// </summary>
    public IEnumerator FadeInRoutine(float length = 1f)
    {
        StopFading();
        _fadeRoutine = Fade(true, length);
        yield return _fadeRoutine;
    }

    public void FadeIn(float length = 1f)
    {
        StartCoroutine(FadeInRoutine(length));
    }

    public IEnumerator FadeOutRoutine(float length = 1f)
    {
        StopFading();
        _fadeRoutine = Fade(false, length);
        yield return _fadeRoutine;
    }

    public void FadeOut(float length = 1f)
    {
        StartCoroutine(FadeOutRoutine(length));
    }

    /// <summary>
    /// Halts only the enumerator last stored and leaves the alpha wherever it was.
    /// </summary>
    public void StopFading()
    {
        if (_fadeRoutine != null)
        {
            StopCoroutine(_fadeRoutine);
        }
    }

    public void BlackOut()
    {
        SetFadeAlpha(1f);
    }

    public void WhiteIn()
    {
        SetFadeAlpha(0f);
    }

    private IEnumerator Fade(bool fadeIn, float length = 1f)
    {
        float startAlpha = _alpha;
        float endAlpha = fadeIn ? 0f : 1f;

        // Progress resumes from the current alpha along the full fade's curve: fading in from 0.3
        // starts at t = 0.7, so with length 1 it takes about 0.3 seconds.
        float startProgress = startAlpha;

        if (fadeIn)
        {
            startProgress = 1f - startProgress;
        }

        // Scales time so t runs from 0 to 1 over length seconds; a length of 0.5 advances t twice
        // as fast. A length of 0 gives an infinite step, so the fade ends after one frame.
        float progressStep = 1f / length;

        for (float t = startProgress; t < 1f; t += Time.deltaTime * progressStep)
        {
            _alpha = Mathf.SmoothStep(1f - endAlpha, endAlpha, t);
            yield return null;
        }

        // Sets the exact end value, because the loop exits before t reaches 1.
        _alpha = endAlpha;
    }

    private void SetFadeAlpha(float alpha)
    {
        Color color = _fader.color;
        color.a = Mathf.Clamp(alpha, 0, 255);
        _fader.color = color;
    }
}
