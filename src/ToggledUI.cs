/*
 * Base panel that activates or deactivates a container object. It raises Shown or Hidden and
 * reports each change to ToggledUIManager. Show is refused while the manager says others cannot
 * open, unless forced. Awake calls Hide, so every panel starts hidden and is registered as closed.
 * Only the panel the manager holds as ActiveUI reacts to the Clear button, and only when
 * _hideOnEscape is set.
 */
using System;
using UnityEngine;

public class ToggledUI : MonoBehaviour
{
    #region events

    /// <summary>
    /// The backing events are protected so subclasses can raise them through RaiseShown and
    /// RaiseHidden; outside code subscribes through the public Shown and Hidden wrappers.
    /// </summary>
    protected event Action<ToggledUI> _shown;

    protected void RaiseShown()
    {
        _shown?.Invoke(this);
    }

    protected event Action<ToggledUI> _hidden;

    protected void RaiseHidden()
    {
        _hidden?.Invoke(this);
    }

    public event Action<ToggledUI> Shown
    {
        add => _shown += value;
        remove => _shown -= value;
    }

    public event Action<ToggledUI> Hidden
    {
        add => _hidden += value;
        remove => _hidden -= value;
    }

    #endregion events


    #region properties

    [SerializeField] protected GameObject _toggleContainer;
    [SerializeField] protected RectTransform _rect;
    [SerializeField] protected bool _unlocksCursor = false;
    [SerializeField] protected bool _showsUILayout = false;
    [SerializeField] protected bool _hideOnEscape = false;
    [SerializeField] protected bool _preventOthersOpening = false;
    [SerializeField] protected bool _closesOthersOnOpen = true;
    /// <summary>
    /// Set last in Show and Hide, so it stays unchanged when either returns early on a null
    /// container or a refused Show.
    /// </summary>
    public bool IsShown { get; set; } = false;
    public bool UnlocksCursor => _unlocksCursor;
    public bool ClosesOthersOnOpen => _closesOthersOnOpen;
    public bool ShowsUILayout => _showsUILayout;
    public bool HidesOnEscape => _hideOnEscape;
    public bool PreventOthersOpening => _preventOthersOpening;

    #endregion properties


    #region UnityFunctions

    protected virtual void Awake()
    {
        Hide();
    }

    protected virtual void Update()
    {
        if (this == ToggledUIManager.ActiveUI)
        {
            if (_hideOnEscape)
            {
                if (ObmeLorInput.GetButtonDown(ObmeLorInput.Options.Clear))
                {
                    Hide();
                    // Records on the game manager that this Clear press was used to close the
                    // panel.
                    Snails.GameManager.EscapeConsumed = true;
                }
            }
        }
    }

    #endregion UnityFunctions


    #region PublicFunctions

    public virtual void Show(bool force = false)
    {
        // With no container, neither events nor manager notifications happen.
        if (_toggleContainer == null || (!ToggledUIManager.CanOpenOthers && !force))
        {
            return;
        }

        _toggleContainer.SetActive(true);
        // Subscribers are told before the manager is, and the manager is told before IsShown
        // becomes true.
        RaiseShown();
        ToggledUIManager.NotifyStateChange(this, true);
        if (_unlocksCursor && Cursor.lockState != CursorLockMode.None)
        {
            Cursor.lockState = CursorLockMode.None;
        }
        IsShown = true;
    }

    public virtual void Hide()
    {
        if (_toggleContainer == null)
        {
            return;
        }

        _toggleContainer.SetActive(false);
        RaiseHidden();
        ToggledUIManager.NotifyStateChange(this, false);
        if (_unlocksCursor && !ToggledUIManager.HasActiveUI)
        {
        }
        IsShown = false;
    }

    public void ResetTransformLocally()
    {
        _rect.anchoredPosition = Vector2.zero;
    }

    public override string ToString()
    {
        return name;
    }

    #endregion PublicFunctions
}
