/*
 * Deactivates this GameObject while one assigned ToggledUI is shown and reactivates it when that
 * UI is hidden, subscribing in Awake and unsubscribing in OnDestroy.
 */
using UnityEngine;

public class HideWhileSpecificUIActive : MonoBehaviour
{
    [SerializeField] ToggledUI _toggledUI;

    private void Awake()
    {
        _toggledUI.Shown += OnShown;
        _toggledUI.Hidden += OnHidden;
    }

    private void OnDestroy()
    {
        _toggledUI.Shown -= OnShown;
        _toggledUI.Hidden -= OnHidden;
    }

    private void OnShown(ToggledUI toggledUI)
    {
        gameObject.SetActive(false);
    }

    private void OnHidden(ToggledUI toggledUI)
    {
        gameObject.SetActive(true);
    }
}
