/*
 * Hides by setting the CanvasGroup's alpha to 0 and turning off raycast blocking instead of
 * deactivating the GameObject, so the object stays active while it is invisible and unclickable.
 */
using UnityEngine;

[RequireComponent(typeof(CanvasGroup))]
public class HideWhileUIActiveViaCanvasGroup : HideWhileUIActive
{
    [SerializeField] CanvasGroup _group;

    /// <summary>
    /// Editor callback that fills _group from the required CanvasGroup.
    /// </summary>
    private void Reset()
    {
        _group = GetComponent<CanvasGroup>();
    }

    protected override void OnToggledUIShown(ToggledUI obj)
    {
        _group.alpha = 0f;
        _group.blocksRaycasts = false;
        RaiseActiveStateChanged(false);
    }

    protected override void OnToggledUIHidden(ToggledUI obj)
    {
        if (!ToggledUIManager.HasActiveUI)
        {
            _group.alpha = 1f;
            _group.blocksRaycasts = true;
            RaiseActiveStateChanged(true);
        }
    }
}
