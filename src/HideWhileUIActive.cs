/*
 * Deactivates this GameObject whenever any ToggledUI is shown and reactivates it only once
 * ToggledUIManager reports no active UI. Each change raises ActiveStateChanged with the new state,
 * so subclasses and listeners can follow it.
 */
using System;
using UnityEngine;

public class HideWhileUIActive : MonoBehaviour
{
    private event Action<bool> _activeStateChanged;

    public event Action<bool> ActiveStateChanged
    {
        add => _activeStateChanged += value;
        remove => _activeStateChanged -= value;
    }

    protected void RaiseActiveStateChanged(bool isActive)
    {
        if (_activeStateChanged != null)
        {
            _activeStateChanged(isActive);
        }
    }

    /// <summary>
    /// Subscribing here rather than in OnEnable keeps the handlers attached while the object is
    /// deactivated, so it can still be turned back on.
    /// </summary>
    private void Awake()
    {
        ToggledUIManager.ToggledUIHidden += OnToggledUIHidden;
        ToggledUIManager.ToggledUIShown += OnToggledUIShown;
    }

    private void OnDestroy()
    {
        ToggledUIManager.ToggledUIHidden -= OnToggledUIHidden;
        ToggledUIManager.ToggledUIShown -= OnToggledUIShown;
    }

    protected virtual void OnToggledUIShown(ToggledUI obj)
    {
        gameObject.SetActive(false);
        RaiseActiveStateChanged(false);
    }

    protected virtual void OnToggledUIHidden(ToggledUI obj)
    {
        if (!ToggledUIManager.HasActiveUI)
        {
            gameObject.SetActive(true);
            RaiseActiveStateChanged(true);
        }
    }
}
