using UnityEngine;

/// <summary>
/// A prefab named by its Resources path and loaded the first time it is asked for.
/// </summary>
public class ResourcesPrefab
{
    /// <summary>
    /// Folder put before paths that ask for the prefix. This build keeps no separate prefab
    /// folder, so such paths load as given.
    /// </summary>
    private const string PREFIX_PATH = "";

    private readonly string _path;
    private GameObject _prefab;

    public ResourcesPrefab(string path, bool addPrefixPath)
    {
        _path = addPrefixPath ? PREFIX_PATH + path : path;
    }

    /// <summary>
    /// Null when no prefab exists at the path; the load is tried again on the next read.
    /// </summary>
    public GameObject Prefab
    {
        get
        {
            if (_prefab == null)
            {
                _prefab = Resources.Load<GameObject>(_path);
            }

            return _prefab;
        }
    }
}
