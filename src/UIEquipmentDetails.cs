using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The equipment screen's panel about one item: icon, kind, name with its rarity in the rarity's
/// colour, and description.
/// </summary>
public class UIEquipmentDetails : MonoBehaviour
{
    [SerializeField]
    private Image _icon;
    [SerializeField]
    private Image _typeIcon;
    [SerializeField]
    private TextMeshProUGUI _name;
    [SerializeField]
    private TextMeshProUGUI _rarity;
    [SerializeField]
    private TextMeshProUGUI _description;

    public void DisplayProfile(BaseProfile profile)
    {
        if (profile == null)
        {
            return;
        }

        _icon.sprite = profile.Icon;
        _typeIcon.sprite = profile.TypeIcon;
        _name.text = profile.Name;
        _rarity.text = profile.Rarity.ToString();
        _rarity.color = profile.RarityColor;
        _description.text = profile.Description;
    }
}
