/*
 * On click, shows the assigned ToggledUI without forcing it, unless it is already shown.
 */
using UnityEngine;

public class OpenToggledUIButton : ButtonClickHandler
{
    [SerializeField] ToggledUI _toggledUI;

    protected override void OnClick()
    {
        if (!_toggledUI.IsShown)
        {
            _toggledUI.Show(false);
        }
    }
}
