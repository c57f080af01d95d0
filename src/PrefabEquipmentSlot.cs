using UnityEngine;

/// <summary>
/// A place on the snail where an item's model is put: weapon, helmet, face, ears, eyes, bag or
/// tombstone. The model is the scene's PrefabManager prefab for the item when there is one, else
/// the item's PrefabName from Resources. An item without a model (an empty slot) leaves the slot
/// empty.
/// </summary>
public class PrefabEquipmentSlot : EquipmentSlot
{
    public override LoadoutController Equip(ILoadout loadout)
    {
        return Equip(loadout.Get(_type));
    }

    public override LoadoutController Equip(BaseProfile profile)
    {
        if (_loadoutItem != null && _loadoutItem.Profile == profile)
        {
            return _loadoutItem;
        }

        if (_loadoutItem != null)
        {
            Destroy(_loadoutItem.gameObject);
            _loadoutItem = null;
        }

        GameObject prefab = FindPrefab(profile);
        if (prefab == null)
        {
            return null;
        }

        GameObject model = Instantiate(prefab, transform);
        model.name = profile.GameItemId;
        _loadoutItem = model.GetComponent<LoadoutController>();
        if (_loadoutItem == null)
        {
            _loadoutItem = model.AddComponent<LoadoutController>();
        }
        _loadoutItem.Init(profile);
        return _loadoutItem;
    }

    private static GameObject FindPrefab(BaseProfile profile)
    {
        if (profile == null)
        {
            return null;
        }

        if (PrefabManager.IsInstantiated)
        {
            GameObject prefab = PrefabManager.Instance.GetPrefab(profile.GameItemId);
            if (prefab != null)
            {
                return prefab;
            }
        }

        ProfileWithPrefab profileWithPrefab = profile as ProfileWithPrefab;
        if (profileWithPrefab == null || string.IsNullOrEmpty(profileWithPrefab.PrefabName))
        {
            return null;
        }

        GameObject model = SkyVuResources.Instance.Load<GameObject>(profileWithPrefab.PrefabName);
        if (model == null)
        {
            Debug.LogWarningFormat("No model {0} for item {1}", profileWithPrefab.PrefabName, profile.GameItemId);
        }
        return model;
    }
}
