using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Switches the local snail's camera between its aim mode and the death cam. The death cam pulls
/// up and away from the body for the respawn time, then hands back to the aim mode.
/// </summary>
public class CameraStateController : MonoBehaviour
{
	[SerializeField]
	private CameraMode _aimCamera;

	[SerializeField]
	private CameraMode _deathCamera;

	/// <summary>
	/// How long the death cam watches before its completion callback; it matches the respawn delay.
	/// </summary>
	[SerializeField]
	private float _deathCamDuration = 5f;

	[SerializeField]
	private float _returnDuration = 0.5f;

	[SerializeField]
	private float _deathCamHeight = 6f;

	private CameraMode _currentMode;
	private bool _isActive;

	public CameraMode CurrentMode { get { return _currentMode; } }

	public AimMode CurrentAimMode { get { return _aimCamera != null ? _aimCamera.AimMode : AimMode.ThirdPerson; } }

	public bool InDeathCam { get { return _currentMode != null && _currentMode == _deathCamera; } }

	private void Awake()
	{
		_currentMode = _aimCamera;
		// Cameras render only for the local snail, once Activate is called.
		SetMode(null);
		_currentMode = _aimCamera;
	}

	/// <summary>
	/// Called for the local player's snail: its aim camera becomes the main camera.
	/// </summary>
	public void Activate()
	{
		_isActive = true;
		SetMode(_aimCamera);
	}

	public void DeathCam(Action onComplete)
	{
		StopAllCoroutines();
		StartCoroutine(DeathCamRoutine(onComplete));
	}

	public void CancelDeathCam(Action onComplete)
	{
		StopAllCoroutines();
		StartCoroutine(ReturnRoutine(onComplete));
	}

	private IEnumerator DeathCamRoutine(Action onComplete)
	{
		if (_deathCamera != null)
		{
			Vector3 start = _aimCamera != null ? _aimCamera.transform.position : transform.position;
			_deathCamera.transform.position = start;
			SetMode(_deathCamera);

			Vector3 target = transform.position + transform.up * _deathCamHeight;
			for (float t = 0f; t < _deathCamDuration; t += Time.deltaTime)
			{
				// Pulls up over the body during the first half, then holds and looks down at it.
				_deathCamera.transform.position = Vector3.Lerp(start, target, Mathf.Clamp01(t / (_deathCamDuration * 0.5f)));
				_deathCamera.transform.LookAt(transform.position);
				yield return null;
			}
		}
		else
		{
			yield return new WaitForSeconds(_deathCamDuration);
		}

		if (onComplete != null)
		{
			onComplete();
		}
	}

	private IEnumerator ReturnRoutine(Action onComplete)
	{
		yield return new WaitForSeconds(_returnDuration);

		SetMode(_aimCamera);

		if (onComplete != null)
		{
			onComplete();
		}
	}

	private void SetMode(CameraMode mode)
	{
		if (_aimCamera != null)
		{
			_aimCamera.SetActive(_isActive && mode == _aimCamera);
		}
		if (_deathCamera != null)
		{
			_deathCamera.SetActive(_isActive && mode == _deathCamera);
		}

		_currentMode = mode;
	}
}
