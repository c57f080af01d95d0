using UnityEngine;

/// <summary>
/// Reacts to the snail's death: the owner's copy runs Respawn, every other client's copy runs
/// RemoteRespawn.
/// </summary>
public abstract class OnDeathController : Photon.MonoBehaviour
{
	/// <summary>
	/// The Health on the same object.
	/// </summary>
	protected Health _health;

	protected virtual void Start()
	{
		_health = GetComponent<Health>();

		_health.Died -= OnDied;
		_health.Died += OnDied;
	}

	private void OnDied()
	{
		if (!PhotonNetwork.inRoom || photonView.isMine)
		{
			Respawn();
		}
		else
		{
			RemoteRespawn();
		}
	}

	/// <summary>
	/// The owner's death; subclasses bring the snail back.
	/// </summary>
	protected virtual void Respawn()
	{
		Debug.LogFormat("{0} died", name);
	}

	/// <summary>
	/// The death as seen on the other clients.
	/// </summary>
	protected abstract void RemoteRespawn();
}
