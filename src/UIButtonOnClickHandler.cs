using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Base for a button that runs HandleOnClick when the Button on the same object is clicked.
/// Subclasses that override Awake or Reset must call base.
/// </summary>
[RequireComponent(typeof(Button))]
public abstract class UIButtonOnClickHandler : MonoBehaviour
{
    private Button _button;

    protected abstract void HandleOnClick();

    #region UnityFunctions

    /// <summary>
    /// Editor defaults for subclasses; the base keeps none, since the Button is looked up in
    /// Awake.
    /// </summary>
    protected virtual void Reset()
    {
    }

    protected virtual void Awake()
    {
        _button = GetComponent<Button>();
        _button.onClick.AddListener(HandleOnClick);
    }

    /// <summary>
    /// Nothing is removed when the object is destroyed before Awake ran.
    /// </summary>
    private void OnDestroy()
    {
        if (_button != null)
        {
            _button.onClick.RemoveListener(HandleOnClick);
        }
    }

    #endregion UnityFunctions
}
