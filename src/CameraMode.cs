using UnityEngine;

/// <summary>
/// One camera position of the snail (third person, first person, death cam): the camera that
/// renders from it and the aim mode it stands for.
/// </summary>
public class CameraMode : MonoBehaviour
{
	[SerializeField]
	private Camera _camera;

	[SerializeField]
	private AimMode _aimMode = AimMode.ThirdPerson;

	public Camera Camera { get { return _camera; } }

	public AimMode AimMode { get { return _aimMode; } }

	/// <summary>
	/// Only the active mode's camera renders and counts as the main camera.
	/// </summary>
	public void SetActive(bool isActive)
	{
		if (_camera == null)
		{
			return;
		}

		_camera.enabled = isActive;
		_camera.gameObject.tag = isActive ? "MainCamera" : "Untagged";
	}
}
