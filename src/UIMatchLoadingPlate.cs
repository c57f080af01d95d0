using TMPro;
using UnityEngine;

/// <summary>
/// One player on the match loading popup: the name and the weapon of the published loadout. An
/// unused plate stays hidden.
/// </summary>
public class UIMatchLoadingPlate : MonoBehaviour
{
	[SerializeField]
	private TextMeshProUGUI _playerName;

	[SerializeField]
	private TextMeshProUGUI _weaponName;

	public void Populate(PhotonPlayer player)
	{
		gameObject.SetActive(true);
		_playerName.text = player.NickName;
		WeaponProfile weapon = player.GetLoadout().Weapon;
		_weaponName.text = weapon != null ? weapon.Name : string.Empty;
	}
}
