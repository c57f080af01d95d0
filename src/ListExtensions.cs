using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Helpers for lists.
/// </summary>
public static class ListExtensions
{
    /// <summary>
    /// A uniformly random element; the default value of T for an empty list.
    /// </summary>
    public static T RandomValue<T>(this IList<T> list)
    {
        if (list == null || list.Count == 0)
        {
            return default(T);
        }
        return list[Random.Range(0, list.Count)];
    }
}
