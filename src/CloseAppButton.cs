using UnityEngine;

/// <summary>
/// Simple driver script for closing the game when the button is clicked.
/// </summary>
public class CloseAppButton : ButtonClickHandler
{
    protected override void OnClick()
    {
        // Has no effect when running in the Unity Editor.
        Application.Quit();
    }
}
