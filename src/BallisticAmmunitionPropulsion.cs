using UnityEngine;

/// <summary>
/// Flies the projectile from its launch: the launch force becomes its speed along its forward
/// axis, its rigidbody (if any) adds gravity, and it spins about its flight axis at the rotation
/// speed. It keeps facing along its flight.
/// </summary>
public class BallisticAmmunitionPropulsion : AmmunitionPropulsion
{
	private Vector3 _velocity;
	private float _rotationSpeed;
	private float _spin;
	private bool _isMoving;

	public override void Launch(float force, bool displayTracer)
	{
		base.Launch(force, displayTracer);

		_velocity = transform.forward * force;
		if (_rigidBody != null)
		{
			_rigidBody.velocity = _velocity;
		}
		_isMoving = true;
	}

	public override void SetRotationSpeed(float rotationSpeed)
	{
		_rotationSpeed = rotationSpeed;
	}

	protected override void Update()
	{
		if (_isMoving)
		{
			if (_rigidBody != null && !_rigidBody.isKinematic)
			{
				// The engine moves the rigidbody; only its heading is kept here.
				_velocity = _rigidBody.velocity;
			}
			else
			{
				transform.position += _velocity * Time.deltaTime;
			}

			_spin += _rotationSpeed * Time.deltaTime;
			if (_velocity.sqrMagnitude > 0.0001f)
			{
				transform.rotation = Quaternion.LookRotation(_velocity) * Quaternion.AngleAxis(_spin, Vector3.forward);
			}
		}

		base.Update();
	}

	protected override void StopMotion()
	{
		base.StopMotion();
		_isMoving = false;
		_velocity = Vector3.zero;
	}
}
