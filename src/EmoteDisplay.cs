/*
 * Shows every emote received, whatever the sender, in a single image. It creates its own
 * EmoteReceiptMediator, and each emote replaces the sprite and restarts a sequence that fades in,
 * holds for _emoteLifetime seconds and fades out.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Handles displaying an individual emote.
/// </summary>
public class EmoteDisplay : UIBaseComponentController
{
    [SerializeField]
    private float _fadeTime;
    [SerializeField]
    private Image _emoteImage;
    [SerializeField]
    private float _emoteLifetime = 5;

    private Coroutine _showEmoteRoutine;
    private EmoteReceiptMediator _emoteReceiptMediator;

    /// <summary>
    /// Fades out over zero seconds so the emote starts hidden; every emote received is shown.
    /// </summary>
    private void Awake()
    {
        StartCoroutine(FadeTo(0, 0));
        _emoteReceiptMediator = new EmoteReceiptMediator();
        _emoteReceiptMediator.EmoteReceived += OnEmoteReceived;
    }

    private void OnDestroy()
    {
        // Only this listener is removed; the mediator's own subscription to EmoteBroadcaster stays
        // in place.
        _emoteReceiptMediator.EmoteReceived -= OnEmoteReceived;
    }

    private void OnEmoteReceived(EmoticonData emoteData, PhotonPlayer sender)
    {
        DisplayEmote(emoteData);
    }

    public void DisplayEmote(EmoticonData emoteData)
    {
        _emoteImage.sprite = emoteData.sprite;

        // Stopping the previous routine keeps its fade-out from hiding the new emote early.
        if (_showEmoteRoutine != null)
        {
            StopCoroutine(_showEmoteRoutine);
        }

        _showEmoteRoutine = StartCoroutine(ShowEmoteRoutine());
    }

    private System.Collections.IEnumerator ShowEmoteRoutine()
    {
        yield return StartCoroutine(FadeTo(1f, _fadeTime));
        yield return new WaitForSeconds(_emoteLifetime);
        yield return StartCoroutine(FadeTo(0, _fadeTime));

        _showEmoteRoutine = null;
    }
}
