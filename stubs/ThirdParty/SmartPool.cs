// Replacement for the SmartPool object-pooling asset: named pools of one prefab each, Spawn / Despawn / HasPool.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A pool placed in a scene: it registers itself under <see cref="PoolName"/> and hands out
/// copies of <see cref="Prefab"/>, reusing despawned (inactive) ones first.
/// </summary>
public class SmartPool : MonoBehaviour
{
    static readonly Dictionary<string, SmartPool> _pools = new Dictionary<string, SmartPool>();

    public string PoolName;
    public GameObject Prefab;
    public int PreloadCount;

    readonly List<GameObject> _items = new List<GameObject>();

    void Awake()
    {
        if (string.IsNullOrEmpty(PoolName) && Prefab != null) PoolName = Prefab.name;
        if (string.IsNullOrEmpty(PoolName)) return;
        _pools[PoolName] = this;
        for (int i = 0; i < PreloadCount; i++) Despawn(Create());
    }

    void OnDestroy()
    {
        if (!string.IsNullOrEmpty(PoolName) && _pools.TryGetValue(PoolName, out var p) && p == this) _pools.Remove(PoolName);
    }

    GameObject Create()
    {
        var go = Instantiate(Prefab, transform);
        go.name = Prefab.name;
        _items.Add(go);
        return go;
    }

    GameObject Take()
    {
        _items.RemoveAll(i => i == null);
        foreach (var item in _items) if (!item.activeSelf) return item;
        return Create();
    }

    public static bool HasPool(string poolName) =>
        poolName != null && _pools.TryGetValue(poolName, out var p) && p != null && p.Prefab != null;

    public static T Spawn<T>(string poolName) where T : Component
    {
        if (!HasPool(poolName)) { Debug.LogErrorFormat("SmartPool: no pool named {0}", poolName); return null; }
        var go = _pools[poolName].Take();
        go.SetActive(true);
        return go.GetComponent<T>();
    }

    public static T Spawn<T>(string poolName, Vector3 position, Quaternion rotation) where T : Component
    {
        if (!HasPool(poolName)) { Debug.LogErrorFormat("SmartPool: no pool named {0}", poolName); return null; }
        var go = _pools[poolName].Take();
        go.transform.position = position;
        go.transform.rotation = rotation;
        go.SetActive(true);
        return go.GetComponent<T>();
    }

    /// <summary>Returns the object to its pool (inactive); an object from no pool is destroyed.</summary>
    public static void Despawn(GameObject item)
    {
        if (item == null) return;
        foreach (var pool in _pools.Values)
        {
            if (pool != null && pool._items.Contains(item))
            {
                item.SetActive(false);
                return;
            }
        }
        Destroy(item);
    }
}
