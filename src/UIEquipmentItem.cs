using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One item in the equipment list: icon and name, with marks for "equipped in the preview" and
/// "not owned". Its object is named after the item's game item id.
/// </summary>
public class UIEquipmentItem : MonoBehaviour
{
    [SerializeField]
    private Button _button;
    [SerializeField]
    private Image _icon;
    [SerializeField]
    private TextMeshProUGUI _name;
    [SerializeField]
    private GameObject _equippedMark;
    [SerializeField]
    private GameObject _lockedMark;

    /// <summary>
    /// The item shown.
    /// </summary>
    public BaseProfile profile;

    public event Action<UIEquipmentItem> Clicked;

    private void Awake()
    {
        _button.onClick.AddListener(OnClick);
    }

    public void Display(BaseProfile itemProfile)
    {
        profile = itemProfile;
        gameObject.name = profile.GameItemId;
        _icon.sprite = profile.Icon;
        _name.text = profile.Name;
    }

    public void SetState(bool equipped, bool owned)
    {
        _equippedMark.SetActive(equipped);
        _lockedMark.SetActive(!owned);
    }

    private void OnClick()
    {
        if (Clicked != null)
        {
            Clicked(this);
        }
    }
}
