using UnityEngine;

/// <summary>
/// Child lookups by name and placement helpers for Transforms.
/// </summary>
public static class TransformExtensions
{
    /// <summary>
    /// Searches all descendants, depth first, for the first one with the given name; null when
    /// none has it. The transform itself is not checked.
    /// </summary>
    public static Transform FindChildRecursively(this Transform transform, string childName)
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform child = transform.GetChild(i);
            if (child.name == childName)
            {
                return child;
            }

            Transform found = child.FindChildRecursively(childName);
            if (found != null)
            {
                return found;
            }
        }

        return null;
    }

    /// <summary>
    /// The first direct child with the given name, or null when there is none.
    /// </summary>
    public static Transform TryGetChildOf(this Transform transform, string childName)
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform child = transform.GetChild(i);
            if (child.name == childName)
            {
                return child;
            }
        }

        return null;
    }

    /// <summary>
    /// Destroys every child object; like any Destroy, they go at the end of the frame.
    /// </summary>
    public static void DestroyChildren(this Transform transform)
    {
        for (int i = transform.childCount - 1; i >= 0; i--)
        {
            Object.Destroy(transform.GetChild(i).gameObject);
        }
    }

    /// <summary>
    /// Puts a newly parented element at its parent's origin with no rotation and unit scale; a
    /// RectTransform is also moved to its anchors.
    /// </summary>
    public static void ResetUITransformLocally(this Transform transform)
    {
        transform.localPosition = Vector3.zero;
        transform.localRotation = Quaternion.identity;
        transform.localScale = Vector3.one;

        RectTransform rectTransform = transform as RectTransform;
        if (rectTransform != null)
        {
            rectTransform.anchoredPosition = Vector2.zero;
        }
    }
}
