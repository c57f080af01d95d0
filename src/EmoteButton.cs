/*
 * One button of the emote wheel. A click raises EmoteRequested with its emote type, and pointer
 * enter and exit raise EmoteHoverEnter and EmoteHoverExit while switching the backgrounds between
 * normal and highlight colors and toggling a highlighter. Awake puts the button into its unhovered
 * state and registers the pointer callbacks on its EventTrigger at runtime. Init and Position let
 * a parent set the type, sprite and angle on the wheel.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class EmoteButton : UIButtonOnClickHandler
{
    [SerializeField]
    private Constants.Emote _type;
    [SerializeField]
    private Image _image;
    [SerializeField]
    private Image[] _backgrounds;
    [SerializeField]
    private Color _backgroundColor;
    [SerializeField]
    private Color _backgroundHighlightColor;
    [SerializeField]
    private Image _highlighter;
    [SerializeField]
    private EventTrigger _eventTrigger;
    private float _alphaCache;

    private event Action<Constants.Emote> _emoteRequested;
    public event Action<Constants.Emote> EmoteRequested
    {
        add { _emoteRequested += value; }
        remove { _emoteRequested -= value; }
    }

    private event Action<Constants.Emote> _emoteHoverEnter;
    public event Action<Constants.Emote> EmoteHoverEnter
    {
        add { _emoteHoverEnter += value; }
        remove { _emoteHoverEnter -= value; }
    }

    private event Action<Constants.Emote> _emoteHoverExit;
    public event Action<Constants.Emote> EmoteHoverExit
    {
        add { _emoteHoverExit += value; }
        remove { _emoteHoverExit -= value; }
    }

    protected override void Reset()
    {
        base.Reset();
        _image = GetComponent<Image>();

        // Assumes _backgrounds has at least one element; both colors start as its current color,
        // so the highlight color must be set by hand.
        _backgroundColor = _backgrounds[0].color;
        _backgroundHighlightColor = _backgrounds[0].color;
    }

    protected override void Awake()
    {
        base.Awake();
        // Calling the exit handler applies the cleared look; any listener already attached also
        // receives a hover-exit for the current type.
        OnMouseHoverExit(new BaseEventData(EventSystem.current));

        // Add event listeners dynamically...
        var eventEnter = new EventTrigger.Entry();
        eventEnter.eventID = EventTriggerType.PointerEnter;
        eventEnter.callback.AddListener(OnMouseHoverEnter);
        _eventTrigger.triggers.Add(eventEnter);

        var eventExit = new EventTrigger.Entry();
        eventExit.eventID = EventTriggerType.PointerExit;
        eventExit.callback.AddListener(OnMouseHoverExit);
        _eventTrigger.triggers.Add(eventExit);
    }

    public void Clear()
    {
        SetBackgroundColor(_backgroundColor);
        _highlighter.gameObject.SetActive(false);
    }

    private void OnMouseHoverEnter(BaseEventData data)
    {
        SetBackgroundColor(_backgroundHighlightColor);
        _highlighter.gameObject.SetActive(true);

        if (_emoteHoverEnter != null)
        {
            _emoteHoverEnter(_type);
        }
    }

    private void OnMouseHoverExit(BaseEventData data)
    {
        // Exit reuses Clear, so hover-exit and an external reset produce the same look.
        Clear();

        if (_emoteHoverExit != null)
        {
            _emoteHoverExit(_type);
        }
    }

    // Externals...
    public void Init(Constants.Emote type, Sprite sprite)
    {
        _type = type;
        _image.sprite = sprite;
    }

    /// <summary>
    /// Spins the button around z to place it on the wheel, then resets the icon's world rotation so
    /// it stays upright; with angle 90 the button turns a quarter while the icon does not.
    /// </summary>
    public void Position(float angle)
    {
        Vector3 eulerAngles = transform.eulerAngles;
        eulerAngles.z = angle;
        transform.eulerAngles = eulerAngles;

        _image.transform.rotation = Quaternion.identity;
    }

    private void SetBackgroundColor(Color color)
    {
        foreach (Image background in _backgrounds)
        {
            background.color = color;
        }
    }

    /// <summary>
    /// Raised with the current _type, which Init may have replaced after the serialized value.
    /// </summary>
    protected override void HandleOnClick()
    {
        if (_emoteRequested != null)
        {
            _emoteRequested(_type);
        }
    }
}
