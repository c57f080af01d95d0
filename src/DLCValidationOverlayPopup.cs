/*
 * Overlay popup that the player cannot close. It closes itself when the inventory fetch succeeds
 * or fails, or when a cloud script fails, and it unhooks those events as it closes.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class DLCValidationOverlayPopup : BasePopup
{
    /// <summary>
    /// Overriding the base Start means the close button never gets a listener.
    /// </summary>
    protected override void Start()
    {
        //Prevent clicking the close button on this popup
    }

    private void OnEnable()
    {
        UserInventoryManager.FetchInventoryFailed += Close;
        UserInventoryManager.FetchInventorySucceeded += Close;
        CloudCodeManager.RunCloudScriptFailed += CloudCodeFailed;
    }

    private void CloudCodeFailed(string blah)
    {
        Close();
    }
    
    protected override void OnCloseClick()
    {
        base.OnCloseClick();
        
        UserInventoryManager.FetchInventoryFailed -= Close;
        UserInventoryManager.FetchInventorySucceeded -= Close;
        CloudCodeManager.RunCloudScriptFailed -= CloudCodeFailed;
    }
}
