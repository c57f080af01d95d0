/*
 * Awake records each renderer's shared material and finds or adds a LoadoutController, and Equip
 * relies on both. Equip loads the skin's named material through SkyVuResources. It uses the
 * recorded originals when the profile is not a skin, names no material, or the load returns null.
 * It then initialises and returns that same controller with the profile. The loadout overload
 * equips the loadout's ShellSkin.
 */
using UnityEngine;

/// <summary>
/// The snail's shell: a skin item puts its material (MaterialName, from Resources) on the shell's
/// renderers; the empty slot gives them back the material they had.
/// </summary>
public class SkinEquipmentSlot : EquipmentSlot
{
    [SerializeField]
    private Renderer[] _renderers = new Renderer[0];

    private Material[] _originalMaterials;

    private void Awake()
    {
        _originalMaterials = new Material[_renderers.Length];
        for (int i = 0; i < _renderers.Length; i++)
        {
            _originalMaterials[i] = _renderers[i].sharedMaterial;
        }
        _loadoutItem = GetComponent<LoadoutController>();
        if (_loadoutItem == null)
        {
            _loadoutItem = gameObject.AddComponent<LoadoutController>();
        }
    }

    public override LoadoutController Equip(ILoadout loadout)
    {
        return Equip(loadout.ShellSkin);
    }

    public override LoadoutController Equip(BaseProfile profile)
    {
        ProfileWithSkin skin = profile as ProfileWithSkin;
        Material material = null;
        if (skin != null && !string.IsNullOrEmpty(skin.MaterialName))
        {
            material = SkyVuResources.Instance.Load<Material>(skin.MaterialName);
            if (material == null)
            {
                Debug.LogWarningFormat("No material {0} for item {1}", skin.MaterialName, profile.GameItemId);
            }
        }

        for (int i = 0; i < _renderers.Length; i++)
        {
            // A null material restores the original at the same index, so _originalMaterials must
            // match _renderers in length, as Awake makes it.
            _renderers[i].sharedMaterial = material != null ? material : _originalMaterials[i];
        }

        _loadoutItem.Init(profile);
        return _loadoutItem;
    }
}
