using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The equipment screen's list of every item the loadout can hold (weapons, helmets, faces, ears,
/// eyes and shells). Picking an item selects it for the details panel and puts it on the preview
/// loadout, or takes a cosmetic off again; an item the player does not own is only shown. The
/// default weapon counts as owned, since every loadout falls back to it.
/// </summary>
public class UIEquipmentList : MonoBehaviour
{
    private static readonly Constants.ItemType[] LIST_TYPES =
    {
        Constants.ItemType.weapon,
        Constants.ItemType.helmet,
        Constants.ItemType.face,
        Constants.ItemType.ears,
        Constants.ItemType.eyes,
        Constants.ItemType.shell
    };

    [SerializeField]
    private UIEquipmentItem _itemPrefab;
    [SerializeField]
    private Transform _container;

    private ILoadout _previewLoadout;
    private readonly Dictionary<string, UIEquipmentItem> _items = new Dictionary<string, UIEquipmentItem>();

    public event Action<UIEquipmentItem> ItemSelected;

    private void OnDestroy()
    {
        if (_previewLoadout != null)
        {
            _previewLoadout.LoadoutChanged -= UpdateStates;
        }
    }

    /// <summary>
    /// Sets the loadout that picks change.
    /// </summary>
    public void Init(ILoadout previewLoadout)
    {
        if (_previewLoadout != null)
        {
            _previewLoadout.LoadoutChanged -= UpdateStates;
        }
        _previewLoadout = previewLoadout;
        _previewLoadout.LoadoutChanged += UpdateStates;
    }

    /// <summary>
    /// Adds the items whose profiles have arrived since the last call and redraws every item's
    /// marks against the preview and the inventory. The saved loadout is what the preview started
    /// from; the marks follow the preview.
    /// </summary>
    public void UpdateEquipment(ILoadout savedLoadout)
    {
        if (ProfileManager.Instance.HasPopulated)
        {
            foreach (Constants.ItemType type in LIST_TYPES)
            {
                List<BaseProfile> profiles = ProfileManager.Instance.GetProfilesOfType(type);
                profiles.Sort((a, b) => a.SortOrder.CompareTo(b.SortOrder));
                foreach (BaseProfile profile in profiles)
                {
                    AddItem(profile);
                }
            }
        }
        UpdateStates();
    }

    private void AddItem(BaseProfile profile)
    {
        if (_items.ContainsKey(profile.GameItemId))
        {
            return;
        }

        UIEquipmentItem item = Instantiate<UIEquipmentItem>(_itemPrefab, _container);
        item.Display(profile);
        item.Clicked += OnItemClicked;
        _items.Add(profile.GameItemId, item);
    }

    private void UpdateStates()
    {
        foreach (UIEquipmentItem item in _items.Values)
        {
            bool equipped = _previewLoadout != null && IsShownEquipped(item.profile);
            item.SetState(equipped, IsOwned(item.profile));
        }
    }

    private bool IsShownEquipped(BaseProfile profile)
    {
        // The preview shows the lobby weapon, so that is the weapon marked.
        if (profile is WeaponProfile)
        {
            return _previewLoadout.LobbyWeapon == profile;
        }
        return _previewLoadout.IsEquipped(profile);
    }

    private static bool IsOwned(BaseProfile profile)
    {
        return profile.IsOwned || profile.GameItemId == SnailLoadout.DEFAULT_WEAPON;
    }

    private void OnItemClicked(UIEquipmentItem item)
    {
        if (ItemSelected != null)
        {
            ItemSelected(item);
        }

        if (_previewLoadout == null)
        {
            return;
        }

        if (!IsOwned(item.profile))
        {
            Debug.LogFormat("{0} is not owned and can't be equipped", item.profile.GameItemId);
            return;
        }

        // Picking a worn cosmetic takes it off; a weapon stays, since the snail always has one.
        if (!(item.profile is WeaponProfile) && _previewLoadout.IsEquipped(item.profile))
        {
            _previewLoadout.TryUnset(item.profile);
        }
        else
        {
            _previewLoadout.TrySet(item.profile);
        }
    }
}
