using UnityEngine;

/// <summary>
/// The HUD warning shown while an enemy weapon is locked on to the local snail.
/// </summary>
public class UILockOnController : MonoBehaviour
{
	[SerializeField]
	private GameObject _warning;

	public bool IsLockedOn { get; private set; }

	private void Start()
	{
		_warning.SetActive(IsLockedOn);
	}

	public void LockedOnUpdated(bool isLockedOn)
	{
		IsLockedOn = isLockedOn;
		_warning.SetActive(isLockedOn);
	}
}
