/*
 * Tints the button image with _activeColor while its linked ToggledUI is shown and restores the
 * original color when it is hidden, reacting to the global ToggledUIManager events.
 */
using UnityEngine;
using UnityEngine.UI;

public class LobbyLeftSideButton : MonoBehaviour
{
    [SerializeField] private ToggledUI _toggledUI = default;
    [SerializeField] private Color _activeColor = default;
    [SerializeField] private Image _buttonImage = default;

    private Color _ogColor;
    private bool _isActive;

    private void Awake()
    {
        // Captured before any tint is applied, so the original color can be restored later.
        _ogColor = _buttonImage.color;

        ToggledUIManager.ToggledUIShown += OnToggledUIShown;
        ToggledUIManager.ToggledUIHidden += OnToggledUIHidden;
    }

    private void OnDestroy()
    {
        ToggledUIManager.ToggledUIShown -= OnToggledUIShown;
        ToggledUIManager.ToggledUIHidden -= OnToggledUIHidden;
    }

    private void OnToggledUIShown(ToggledUI toggledUI)
    {
        // The _isActive check ignores repeated show or hide events for the same UI.
        if (toggledUI == _toggledUI && !_isActive)
        {
            _isActive = true;
            _buttonImage.color = _activeColor;
        }
    }

    private void OnToggledUIHidden(ToggledUI toggledUI)
    {
        if (toggledUI == _toggledUI && _isActive)
        {
            _isActive = false;
            _buttonImage.color = _ogColor;
        }
    }
}
