using UnityEngine;

/// <summary>
/// Drives the owner's snail with the input wrapper's axes: Vertical speeds it up forward or back
/// (up to the weapon profile's top speed), Horizontal turns it about its up axis.
/// </summary>
public class MovableController : MonoBehaviour
{
	[SerializeField]
	protected float _maxSpeed = 5f;

	[SerializeField]
	protected float _acceleration = 10f;

	[SerializeField]
	protected float _deceleration = 12f;

	[SerializeField]
	protected float _rotateSpeed = 120f;

	protected float _speed;

	/// <summary>
	/// Off for remote copies and while the snail is dead.
	/// </summary>
	public bool ControlsEnabled { get; set; }

	public float Speed { get { return _speed; } }

	public void LoadProfile(WeaponProfile profile)
	{
		_maxSpeed = profile.MovableMaxSpeed;
		_acceleration = profile.MovableAcceleration;
		_deceleration = profile.MovableDeceleration;
		_rotateSpeed = profile.MovableRotateSpeed;
	}

	public void Stop()
	{
		_speed = 0f;
	}

	protected virtual void Update()
	{
		if (!ControlsEnabled)
		{
			_speed = Mathf.MoveTowards(_speed, 0f, _deceleration * Time.deltaTime);
			return;
		}

		float forward = Mathf.Clamp(ObmeLorInput.GetAxis(ObmeLorInput.Options.Vertical), -1f, 1f);
		float turn = Mathf.Clamp(ObmeLorInput.GetAxis(ObmeLorInput.Options.Horizontal), -1f, 1f);

		float targetSpeed = forward * _maxSpeed;
		// Speeding up uses the acceleration, slowing down or reversing the deceleration.
		float rate = Mathf.Abs(targetSpeed) > Mathf.Abs(_speed) && Mathf.Sign(targetSpeed) == Mathf.Sign(_speed) || _speed == 0f ? _acceleration : _deceleration;
		_speed = Mathf.MoveTowards(_speed, targetSpeed, rate * Time.deltaTime);

		if (turn != 0f)
		{
			transform.rotation = Quaternion.AngleAxis(turn * _rotateSpeed * Time.deltaTime, transform.up) * transform.rotation;
		}

		Move(transform.forward * _speed * Time.deltaTime);
	}

	protected virtual void Move(Vector3 delta)
	{
		transform.position += delta;
	}
}
