/*
 * Places a screen marker over the current weapon's aim point and hides it when that point is
 * behind the camera's view. Configure sets the aim manager and camera, or clears both for a null
 * weapon. Update does nothing until both are set.
 */
using UnityEngine;
public class WeaponAimIndicator : MonoBehaviour
{
	[SerializeField]
	private RectTransform _rect;

	[SerializeField]
	private CanvasGroup _canvasGroup;

	private CameraStateController _camera;
	private WeaponAimManager _aimManager;

	public void Configure(BaseWeapon weapon, CameraStateController camera)
	{
		if (weapon != null)
		{
			_aimManager = weapon.AimManager;
			_camera = camera;
		}
		else
		{
			_aimManager = null;
			_camera = null;
		}
	}

	private void Update()
	{
		if (_aimManager == null || _camera == null)
		{
			return;
		}

		DebugExtension.DebugWireSphere(_aimManager.AimPoint, Color.red, .5f, 0f, true);
		Vector3 dir = (_aimManager.AimPoint - _aimManager.transform.position).normalized;

		Vector3 camDir = _camera.CurrentMode.transform.forward;

		// Vector3.Angle returns 0 to 180 degrees. The marker shows when the direction from the
		// weapon to the aim point is within 90 degrees of the camera's forward direction.
		float angle = Vector3.Angle(camDir, dir);
		if (angle < 90f && angle > -90f)
		{
			_canvasGroup.alpha = 1;
			_rect.position = _camera.CurrentMode.Camera.WorldToScreenPoint(_aimManager.AimPoint);
		}
		else
		{
			_canvasGroup.alpha = 0;
		}
	}
}
