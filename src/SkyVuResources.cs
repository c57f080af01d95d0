using System.Collections;
using UnityEngine;
using Utils;

/// <summary>
/// The game's resource loader: loads assets by path from the engine's Resources and runs loading
/// coroutines for code that is not a MonoBehaviour. Created on first use of Instance.
/// </summary>
public class SkyVuResources : SelfInstantiatingSingleton<SkyVuResources>
{
    #region PublicFunctions

    /// <summary>
    /// Returns null when nothing is found at the path.
    /// </summary>
    public Object Load(string path)
    {
        return Resources.Load(path);
    }

    /// <summary>
    /// Returns null when nothing of type T is found at the path.
    /// </summary>
    public T Load<T>(string path) where T : Object
    {
        return Resources.Load<T>(path);
    }

    /// <summary>
    /// The routine runs on its own runner object, which is kept across scene loads and removed
    /// once the routine ends.
    /// </summary>
    public void RunResourceCoroutine(IEnumerator routine)
    {
        CoroutineRunner.RunCoroutine(routine);
    }

    #endregion PublicFunctions
}
