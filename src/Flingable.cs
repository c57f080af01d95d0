using UnityEngine;

/// <summary>
/// A loose part of a dead snail (shell, weapon, hat...) that is thrown off by the death explosion
/// and removed after a while.
/// </summary>
public class Flingable : MonoBehaviour
{
	[SerializeField]
	protected Rigidbody _rigidBody;

	[SerializeField]
	protected float _lifetime = 3f;

	[SerializeField]
	protected float _spin = 360f;

	public void Fling(Vector3 direction, float force)
	{
		if (_rigidBody == null)
		{
			_rigidBody = GetComponent<Rigidbody>();
		}
		if (_rigidBody == null)
		{
			_rigidBody = gameObject.AddComponent<Rigidbody>();
		}

		_rigidBody.isKinematic = false;
		_rigidBody.useGravity = true;
		_rigidBody.AddForce(direction.normalized * force, ForceMode.Impulse);

		Destroy(gameObject, _lifetime);
	}

	protected virtual void Update()
	{
		transform.Rotate(Vector3.right, _spin * Time.deltaTime);
	}
}
