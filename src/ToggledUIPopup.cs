/*
 * Popup that shows its ToggledUI after the base display has run. Awake and Start are overridden
 * empty, so the base versions do not run for this popup.
 */
using UnityEngine;

public class ToggledUIPopup : BasePopup
{
    [SerializeField] private ToggledUI _toggledUI;

    protected override void Reset()
    {
        base.Reset();
        // Runs in the editor to pick up the first ToggledUI found on this object or its children.
        _toggledUI = GetComponentInChildren<ToggledUI>();
    }

    protected override void Awake()
    {
    }

    protected override void Start()
    {
    }

    public override void Display(string message)
    {
        base.Display(message);
        _toggledUI.Show();
    }
}
