/*
 * On click it sets the fader to fade in on the next scene load, waits for a one-second fade-out,
 * and then enters matchmaking.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;


public class UIBattleButton : UIButtonOnClickHandler
{
    protected override void HandleOnClick()
    {
        StartCoroutine(FadeThenLoadRoutine());
    }

    private IEnumerator FadeThenLoadRoutine()
    {
        ScreenFaderController.Instance.FadeInOnSceneLoad = true;
        yield return ScreenFaderController.Instance.FadeOutRoutine(1f);
        MatchMakingManager.EnterMatchmaking();
    }
}
