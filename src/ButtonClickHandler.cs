using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Simple driver script to trigger a method when a button is clicked
/// via script.
/// 
/// NOTE: Please mark OnClick() as protected override
/// </summary>
[RequireComponent(typeof(Button))]
public abstract class ButtonClickHandler : MonoBehaviour
{
    private Button _button;

    protected abstract void OnClick();
    
    private void Start()
    {
        _button = GetComponent<Button>();
        _button.onClick.AddListener(OnClick);
    }

    /// <summary>
    /// _button is only assigned in Start, so an object destroyed before Start has nothing to
    /// unsubscribe.
    /// </summary>
    private void OnDestroy()
    {
        if (_button != null)
        {
            _button.onClick.RemoveListener(OnClick);
        }
    }
}
