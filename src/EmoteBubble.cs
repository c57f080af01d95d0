/*
 * Shows emotes above a networked avatar. It listens to EmoteBroadcaster's event and, when an emote
 * came from the owner of its PhotonView and that view is not the local player's, swaps in the
 * sprite and runs a fade-in, hold, fade-out sequence.
 */
using UnityEngine;
using UnityEngine.UI;

public class EmoteBubble : UIBaseComponentController
{
    [SerializeField]
    private PhotonView _photonView;
    [SerializeField]
    private Image _emoteImage;
    [SerializeField]
    private float _maxAlpha;
    [SerializeField]
    private float _displayTime;
    [SerializeField]
    private float _fadeTime;

    private Coroutine _showEmoteRoutine;

    private void Awake()
    {
        EmoteBroadcaster.EmoteTriggered += TryDisplayEmote;
    }

    private void TryDisplayEmote(EmoticonData emoteData, PhotonPlayer sender)
    {
        // The isMine check keeps the bubble on the local player's own avatar from showing that
        // player's emotes.
        if (sender == _photonView.owner && !_photonView.isMine)
        {
            ShowEmote(emoteData);
        }
    }

    private void ShowEmote(EmoticonData emoteData)
    {
        // A new emote restarts the sequence instead of queueing, so an older hold or fade-out
        // cannot hide it early.
        if (_showEmoteRoutine != null)
        {
            StopCoroutine(_showEmoteRoutine);
        }

        _emoteImage.sprite = emoteData.sprite;
        _showEmoteRoutine = StartCoroutine(ShowEmoteRoutine());
    }

    private System.Collections.IEnumerator ShowEmoteRoutine()
    {
        yield return StartCoroutine(FadeTo(_maxAlpha, _fadeTime));
        yield return new WaitForSeconds(_displayTime);
        yield return StartCoroutine(FadeTo(0, _fadeTime));

        _showEmoteRoutine = null;
    }

    private void OnDestroy()
    {
        // Removes the handler from the static event so the destroyed component is no longer
        // called.
        EmoteBroadcaster.EmoteTriggered -= TryDisplayEmote;
    }

    private void Reset()
    {
        // Reset runs in the editor and picks up the PhotonView from this object or a parent.
        _photonView = GetComponentInParent<PhotonView>();
    }
}
