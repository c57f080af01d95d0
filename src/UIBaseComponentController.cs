/*
 * Base for UI panels driven by the CanvasGroup on the same object. It shows and hides through
 * TrySetActive and switches interactable and blocksRaycasts on its own group and, optionally, on
 * child groups. It also fades alpha in coroutines. The combined methods show before enabling input
 * and disable input before hiding.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(CanvasGroup))]
public class UIBaseComponentController : MonoBehaviour
{
    #region fields

    private CanvasGroup _frameBacker;
    /// <summary>
    /// Looked up lazily and cached, so it works even when called before Awake.
    /// </summary>
    protected CanvasGroup _frame
    {
        get
        {
            if (_frameBacker == null)
            {
                _frameBacker = GetComponent<CanvasGroup>();
            }
            return _frameBacker;
        }
    }

    #endregion fields

    public void Hide()
    {
        gameObject.TrySetActive(false, true);
    }

    public void Show()
    {
        gameObject.TrySetActive(true, true);
    }

    public void ShowAndEnableInteractionAndRaycasts(bool affectChildrenCanvasGroups = false)
    {
        Show();
        EnableUserInteraction(affectChildrenCanvasGroups);
        EnableRaycastBlocking(affectChildrenCanvasGroups);
    }

    public void HideAndDisableInteractionAndRaycasts(bool affectChildrenCanvasGroups = false)
    {
        DisableUserInteraction(affectChildrenCanvasGroups);
        DisableRaycastBlocking(affectChildrenCanvasGroups);
        Hide();
    }

    public void EnableRaycastBlocking(bool affectChildrenCanvasGroups = false)
    {
        SetBlockRaycasts(true, affectChildrenCanvasGroups);
    }

    public void DisableRaycastBlocking(bool affectChildrenCanvasGroups = false)
    {
        SetBlockRaycasts(false, affectChildrenCanvasGroups);
    }

    private void SetBlockRaycasts(bool blocksRaycasts, bool affectChildrenCanvasGroups = false)
    {
        _frame.blocksRaycasts = blocksRaycasts;
        if (affectChildrenCanvasGroups)
        {
            SetChildrenBlockRaycasts(blocksRaycasts);
        }
    }

    private void SetChildrenBlockRaycasts(bool blocksRaycasts)
    {
        // GetComponentsInChildren includes this object's own group and, by default, skips inactive
        // children, so groups under inactive objects keep their old setting.
        var childrenCanvasGroups = _frame.GetComponentsInChildren<CanvasGroup>();
        foreach (var child in childrenCanvasGroups)
        {
            child.blocksRaycasts = blocksRaycasts;
        }
    }

    public void EnableUserInteraction(bool affectChildrenCanvasGroups = false)
    {
        SetUserInteraction(true, affectChildrenCanvasGroups);
    }

    public void DisableUserInteraction(bool affectChildrenCanvasGroups = false)
    {
        SetUserInteraction(false, affectChildrenCanvasGroups);
    }

    private void SetUserInteraction(bool interactable, bool affectChildrenCanvasGroups = false)
    {
        _frame.interactable = interactable;
        if (affectChildrenCanvasGroups)
        {
            SetChildrenUserInteraction(interactable);
        }
    }

    private void SetChildrenUserInteraction(bool interactable)
    {
        var childrenCanvasGroups = _frame.GetComponentsInChildren<CanvasGroup>();
        foreach (var child in childrenCanvasGroups)
        {
            child.interactable = interactable;
        }
    }

    public IEnumerator FadeTo(float desiredOpacity, float duration)
    {
        // Starts from the current alpha and waits for the inner coroutine to finish before
        // returning.
        yield return StartCoroutine(FadeToFrom(_frame.alpha, desiredOpacity, duration));

    }

    public IEnumerator FadeToFrom(float startOpacity, float desiredOpacity, float duration)
    {
        // A duration of 0 or less skips the animation and jumps straight to the target.
        if (duration > 0)
        {
            // For example, a duration of 0.5 gives step 2, so t reaches 1 after about 0.5 s of
            // frames; SmoothStep eases the start and end of the fade.
            var step = 1 / duration;
            for (float t = 0; t <= 1; t += Time.deltaTime * step)
            {
                _frame.alpha = Mathf.SmoothStep(startOpacity, desiredOpacity, t);
                yield return null;
            }
        }
        // Sets the exact target, since the loop stops on the first frame t passes 1 and may never
        // reach it exactly.
        _frame.alpha = desiredOpacity;
    }
}
