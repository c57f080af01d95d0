using UnityEngine;

/// <summary>
/// The game's input actions by name. Each option is read from the engine's input under the
/// option's own name, so a button or axis is bound by that name.
/// </summary>
public static class ObmeLorInput
{
    #region enums

    public enum Options
    {
        Horizontal,
        Vertical,
        Fire,
        ReleaseMouse,
        ToggleUI,
        Clear,
        Chat,
        Equipment
    }

    #endregion enums


    #region PublicFunctions

    /// <summary>
    /// True only on the frame the option's button went down.
    /// </summary>
    public static bool GetButtonDown(Options option)
    {
        return Input.GetButtonDown(option.ToString());
    }

    /// <summary>
    /// True only on the frame the option's button was released.
    /// </summary>
    public static bool GetButtonUp(Options option)
    {
        return Input.GetButtonUp(option.ToString());
    }

    public static float GetAxis(Options option)
    {
        return Input.GetAxis(option.ToString());
    }

    #endregion PublicFunctions
}
