using UnityEngine;

/// <summary>
/// Null-safe helpers for GameObjects.
/// </summary>
public static class GameObjectExtensions
{
    /// <summary>
    /// Sets the active state unless the object is null (or destroyed). With onlyWhenChanged set,
    /// an object already in that state is left untouched.
    /// </summary>
    public static void TrySetActive(this GameObject gameObject, bool active, bool onlyWhenChanged)
    {
        if (gameObject == null)
        {
            return;
        }

        if (onlyWhenChanged && gameObject.activeSelf == active)
        {
            return;
        }

        gameObject.SetActive(active);
    }
}
