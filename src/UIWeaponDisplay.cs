/*
 * Write-only properties that show the remaining shots and the magazine size as text labels.
 */
using TMPro;
using UnityEngine;

public class UIWeaponDisplay : MonoBehaviour
{
	[SerializeField]
	private TextMeshProUGUI _shotsRemaining;
	[SerializeField]
	private TextMeshProUGUI _magazineSize;

	public int ShotsRemaining
	{
		set
		{
			_shotsRemaining.text = value.ToString();
		}
	}

	public int MagazineSize
	{
		set
		{
			_magazineSize.text = value.ToString();
		}
	}
}
