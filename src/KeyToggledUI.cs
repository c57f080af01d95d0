/*
 * ToggledUI driven by one input button that is polled every frame unless chat is open. By default
 * a press toggles it; with _whileHeld a press shows it and a release hides it, and _force is
 * passed to Show in both modes.
 */
using UnityEngine;

public class KeyToggledUI : ToggledUI
{
    [SerializeField] protected ObmeLorInput.Options _buttonId = default;
    [SerializeField] protected bool _whileHeld = default;
    [SerializeField] protected bool _force = default;

    protected override void Update()
    {
        // Returning before base.Update skips the base update and all key handling while chat is
        // open.
        if (UIManager.ChatOpened)
        {
            return;
        }

        base.Update();

        switch (_buttonId)
        {
            //handled in UIManager
            case ObmeLorInput.Options.Clear:
                // For the Clear button, a press already consumed elsewhere is reset and ignored
                // here. A different active UI that hides on Escape also takes priority, so this
                // one does not toggle.
                if (Snails.GameManager.EscapeConsumed)
                {
                    Snails.GameManager.EscapeConsumed = false;
                    return;
                }
                else if (ToggledUIManager.HasActiveUI && ToggledUIManager.ActiveUI.HidesOnEscape && this != ToggledUIManager.ActiveUI)
                {
                    return;
                }
                break;
        }

        if (_whileHeld)
        {
            HandleHeldToggleInput(_buttonId);
        }
        else
        {
            HandlePressToggleInput(_buttonId);
        }
    }

    private void HandlePressToggleInput(ObmeLorInput.Options buttonId)
    {
        if (ObmeLorInput.GetButtonDown(buttonId))
        {
            HandleToggleInput();
        }
    }

    private void HandleHeldToggleInput(ObmeLorInput.Options buttonId)
    {
        if (ObmeLorInput.GetButtonDown(buttonId))
        {
            Show(_force);
        }
        else if (ObmeLorInput.GetButtonUp(buttonId))
        {
            Hide();
        }
    }

    protected virtual void HandleToggleInput()
    {
        if (IsShown)
        {
            Hide();
        }
        else
        {
            Show(_force);
        }
    }

    /// <summary>
    /// Appends the button id, giving the base text followed by ":Clear" for the Clear option.
    /// </summary>
    public override string ToString()
    {
        string subKeyString = ":" + _buttonId.ToString();
        return base.ToString() + subKeyString;
    }
}
