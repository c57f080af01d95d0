using System.Collections;
using System.Collections.Generic;
using Utils;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Transitions users back to the main menu.
/// Attach to an object with a button.
/// </summary>
public class BackToLobbyButton : ButtonClickHandler
{
    protected override void OnClick()
    {
        StartCoroutine(FadeThenLoadRoutine());
    }

    /// <summary>
    /// FadeInOnSceneLoad is set before fading out so the next scene fades back in. QuitMatchMaking
    /// runs only after the 1-second fade-out completes.
    /// </summary>
    private IEnumerator FadeThenLoadRoutine()
    {
        ScreenFaderController.Instance.FadeInOnSceneLoad = true;
        yield return ScreenFaderController.Instance.FadeOutRoutine(1f);
        MatchMakingManager.QuitMatchMaking();
    }
}
