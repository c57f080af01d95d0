using UnityEngine;

/// <summary>
/// Brings the owner's snail straight back at a team spawn point with full health.
/// </summary>
public class RespawnOnDeathController : OnDeathController
{
	protected override void Respawn()
	{
		base.Respawn();

		if (TeamSpawnManager.Instance != null)
		{
			TeamSpawnManager.Instance.Respawn(gameObject);
		}
		_health.ResetHealth();
	}

	protected override void RemoteRespawn()
	{
		Debug.LogFormat("{0} died and respawns", name);
	}
}
