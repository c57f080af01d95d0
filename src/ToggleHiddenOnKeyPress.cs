/*
 * Shows or hides a CanvasGroup by its alpha each time the ToggleUI button is pressed. Hiding is
 * skipped while ToggledUIManager reports an active UI. When _showsOnToggledUIShown is set, any
 * toggled UI being shown forces this group visible again.
 */
using UnityEngine;

[RequireComponent(typeof(CanvasGroup))]
public class ToggleHiddenOnKeyPress : MonoBehaviour
{
    [SerializeField] private CanvasGroup _canvasGroup;
    [SerializeField] private bool _showsOnToggledUIShown = true;

    protected ObmeLorInput.Options _buttonId = ObmeLorInput.Options.ToggleUI;
    /// <summary>
    /// Any alpha above 0 counts as visible, so a half-faded group is hidden by the next press.
    /// </summary>
    protected bool _isVisible => _canvasGroup.alpha > 0f;

    /// <summary>
    /// Runs when the component is reset in the editor and fills in the CanvasGroup that
    /// RequireComponent guarantees.
    /// </summary>
    private void Reset()
    {
        _canvasGroup = GetComponent<CanvasGroup>();
    }

    private void Awake()
    {
        ToggledUIManager.ToggledUIShown += OnToggledUIShown;
    }

    private void OnDestroy()
    {
        ToggledUIManager.ToggledUIShown -= OnToggledUIShown;
    }

    private void OnToggledUIShown(ToggledUI toggledUI)
    {
        if (_showsOnToggledUIShown)
        {
            _canvasGroup.alpha = 1;
        }
    }

    private void Update()
    {
        if (ObmeLorInput.GetButtonDown(_buttonId))
        {
            if (_isVisible)
            {
                // Keeps the group on screen while a toggled panel is open, so the key cannot hide
                // it out from under that panel.
                if (!ToggledUIManager.HasActiveUI)
                {
                    _canvasGroup.alpha = 0f;
                }
            }
            else
            {
                _canvasGroup.alpha = 1f;
            }
        }
    }
}
