/*
 * Radial emote picker. It subscribes to every listed EmoteButton, sends a chosen emote through
 * EmoteBroadcaster and then hides itself through the ToggledUI on the same object. While a button
 * is hovered it previews the emote's name and sprite. Hiding the wheel clears the preview and
 * every button's highlight.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Utils;

public class EmoteWheel : Photon.PunBehaviour
{
    [SerializeField]
    private List<EmoteButton> _emoteButtons;
    [SerializeField]
    private GameObject _previewContainer;
    [SerializeField]
    private Image _previewImage;
    [SerializeField]
    private TextMeshProUGUI _previewText;

    private ToggledUI _toggledUI;

    private void Reset()
    {
        _emoteButtons = GetComponentsInChildren<EmoteButton>().ToList();
        _previewImage = GetComponentInChildren<Image>();
        _previewText = GetComponentInChildren<TextMeshProUGUI>();
    }

    private void Awake()
    {
        // A view id of 0 means none was assigned, so a fixed one is set before any network use.
        if (photonView.viewID == 0)
        {
            photonView.viewID = 502;
        }

        // GetComponent needs a ToggledUI on this same object, or the subscription throws.
        _toggledUI = GetComponent<ToggledUI>();
        _toggledUI.Hidden += OnToggledUIHidden;

        SetupEmoteButtons();
        // OnEmoteHoverExit ignores its argument, so any type works; this just hides the preview at
        // start.
        OnEmoteHoverExit(Constants.Emote.Angry);
    }

    private void OnToggledUIHidden(ToggledUI ui)
    {
        // Hiding resets the preview and buttons, since the pointer-exit event does not fire when
        // the wheel disappears under the pointer.
        OnEmoteHoverExit(Constants.Emote.Angry);

        foreach (var emoteButton in _emoteButtons)
        {
            emoteButton.Clear();
        }
    }

    private void SetupEmoteButtons()
    {
        foreach (var emoteButton in _emoteButtons)
        {
            emoteButton.EmoteRequested += OnEmoteRequested;
            emoteButton.EmoteHoverEnter += OnEmoteHoverEnter;
            emoteButton.EmoteHoverExit += OnEmoteHoverExit;
        }
    }

    private void OnEmoteRequested(Constants.Emote type)
    {
        EmoteBroadcaster.BroadcastEmote(type);
        _toggledUI.Hide();
    }

    private void OnEmoteHoverEnter(Constants.Emote type)
    {
        _previewContainer.SetActive(true);
        // Shows the enum member name, e.g. Angry.
        _previewText.text = type.ToString();
        // The sprite is null when no broadcaster instance exists.
        _previewImage.sprite = EmoteBroadcaster.GetSpriteByType(type);
    }

    private void OnEmoteHoverExit(Constants.Emote type)
    {
        _previewContainer.SetActive(false);
    }
}
