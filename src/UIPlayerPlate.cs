/*
 * Exposes a player plate's reload timer for reading and lets callers set its avatar sprite.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIPlayerPlate : MonoBehaviour
{
	[SerializeField]
	private UIReloadTimer _reloadTimer;

	[SerializeField]
	private Image _avatarIcon;

	public UIReloadTimer ReloadTimer
	{
		get { return _reloadTimer; }
	}

	public Sprite Icon
	{
		set { _avatarIcon.sprite = value; }
	}
}
