using UnityEngine;

/// <summary>
/// Turns the weapon's barrel toward where the camera looks, at the weapon's turn speeds, and
/// finds the point the barrel is aimed at.
/// </summary>
public class WeaponAimManager : MonoBehaviour
{
	[SerializeField]
	private Transform _muzzle;

	[SerializeField]
	private float _maxAimDistance = 100f;

	[SerializeField]
	private LayerMask _aimLayers = -1;

	private float _horizontalSpeed = 120f;
	private float _verticalSpeed = 60f;
	private Quaternion _restRotation;
	private CameraStateController _camera;
	private Collider[] _ownColliders = new Collider[0];

	/// <summary>
	/// Where a shot fired now would go: the first thing along the barrel, or the barrel's end of
	/// range.
	/// </summary>
	public Vector3 AimPoint { get; private set; }

	public Transform Muzzle { get { return _muzzle != null ? _muzzle : transform; } }

	private void Awake()
	{
		_restRotation = transform.localRotation;
		AimPoint = Muzzle.position + Muzzle.forward * _maxAimDistance;
	}

	public void LoadProfile(WeaponProfile profile)
	{
		_horizontalSpeed = profile.HorizontalRotationSpeed;
		_verticalSpeed = profile.VerticalRotationSpeed;
	}

	/// <summary>
	/// The owner's camera steers the barrel; remote copies pass null and keep the rest pose.
	/// </summary>
	public void Init(CameraStateController camera, Transform owner)
	{
		_camera = camera;
		_ownColliders = owner.GetComponentsInChildren<Collider>();
	}

	public void ResetRotation()
	{
		transform.localRotation = _restRotation;
	}

	private void Update()
	{
		if (_camera != null && _camera.CurrentMode != null && !_camera.InDeathCam)
		{
			TurnToward(_camera.CurrentMode.transform.forward);
		}

		AimPoint = FindAimPoint();
	}

	private void TurnToward(Vector3 worldDirection)
	{
		Transform parent = transform.parent;
		Vector3 local = parent != null ? parent.InverseTransformDirection(worldDirection) : worldDirection;
		Vector3 current = transform.localRotation * Vector3.forward;

		// Yaw and pitch turn separately, each at its own speed.
		float currentYaw = Mathf.Atan2(current.x, current.z) * Mathf.Rad2Deg;
		float targetYaw = Mathf.Atan2(local.x, local.z) * Mathf.Rad2Deg;
		float currentPitch = -(float)System.Math.Asin(Mathf.Clamp(current.y, -1f, 1f)) * Mathf.Rad2Deg;
		float targetPitch = -(float)System.Math.Asin(Mathf.Clamp(local.normalized.y, -1f, 1f)) * Mathf.Rad2Deg;

		float yaw = TurnAngle(currentYaw, targetYaw, _horizontalSpeed * Time.deltaTime);
		float pitch = TurnAngle(currentPitch, targetPitch, _verticalSpeed * Time.deltaTime);
		transform.localRotation = Quaternion.Euler(pitch, yaw, 0f);
	}

	/// <summary>
	/// Moves an angle toward a target angle the short way round, by at most maxStep degrees.
	/// </summary>
	private static float TurnAngle(float current, float target, float maxStep)
	{
		float delta = ((target - current) % 360f + 540f) % 360f - 180f;
		return current + Mathf.Clamp(delta, -maxStep, maxStep);
	}

	private Vector3 FindAimPoint()
	{
		Vector3 origin = Muzzle.position;
		Vector3 direction = Muzzle.forward;
		RaycastHit hit;
		if (Physics.Raycast(origin, direction, out hit, _maxAimDistance, _aimLayers) && System.Array.IndexOf(_ownColliders, hit.collider) < 0)
		{
			return hit.point;
		}

		return origin + direction * _maxAimDistance;
	}

	/// <summary>
	/// The collider the barrel points at, if any and not the snail's own.
	/// </summary>
	public Collider AimTarget()
	{
		RaycastHit hit;
		if (Physics.Raycast(Muzzle.position, Muzzle.forward, out hit, _maxAimDistance, _aimLayers) && System.Array.IndexOf(_ownColliders, hit.collider) < 0)
		{
			return hit.collider;
		}

		return null;
	}
}
