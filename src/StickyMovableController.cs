using UnityEngine;

/// <summary>
/// A snail's movement that sticks to the surface below it: after each step it settles onto the
/// ground under its foot and tilts its up axis to the ground's normal, so it can climb walls.
/// </summary>
public class StickyMovableController : MovableController
{
	[SerializeField]
	private LayerMask _surfaceLayers = 1;

	[SerializeField]
	private float _stickDistance = 1.5f;

	[SerializeField]
	private float _alignSpeed = 10f;

	protected override void Move(Vector3 delta)
	{
		base.Move(delta);
		StickToSurface();
	}

	private void StickToSurface()
	{
		Vector3 up = transform.up;
		RaycastHit hit;
		if (Physics.Raycast(transform.position + up * 0.5f, -up, out hit, _stickDistance + 0.5f, _surfaceLayers) && hit.collider.transform.root != transform.root)
		{
			transform.position = hit.point;
			Quaternion toSurface = Quaternion.FromToRotation(up, hit.normal) * transform.rotation;
			transform.rotation = Quaternion.Slerp(transform.rotation, toSurface, Mathf.Clamp01(_alignSpeed * Time.deltaTime));
		}
	}
}
