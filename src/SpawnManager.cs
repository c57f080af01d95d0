using UnityEngine;

/// <summary>
/// Places the local player's networked snail in the scene. The snail is instantiated through
/// Photon the first time, so every client in the room gets a copy; later spawns move it. A scene
/// whose code spawns the snail itself (the Lobby, through LobbyManager) is left alone by Start.
/// </summary>
public class SpawnManager : Utils.PunBehaviourSingleton<SpawnManager>
{
	/// <summary>
	/// Resources path of the networked snail prefab.
	/// </summary>
	[SerializeField]
	protected string _snailPrefabName = "Snail";

	/// <summary>
	/// Where SpawnPlayer puts the snail; this object's own transform when unset.
	/// </summary>
	[SerializeField]
	protected Transform _defaultSpawnPoint;

	private GameObject _localSnail;

	/// <summary>
	/// The local player's snail in this scene, or null before it is spawned.
	/// </summary>
	public GameObject LocalSnail
	{
		get { return _localSnail; }
	}

	protected virtual void Start()
	{
		if (_localSnail == null)
		{
			SpawnPlayer(false);
		}
	}

	/// <param name="forceTeamSpawn">Subclasses with team spawn points use only the team's own points when true.</param>
	protected virtual void SpawnPlayer(bool forceTeamSpawn)
	{
		SpawnSnail(_defaultSpawnPoint != null ? _defaultSpawnPoint : transform);
	}

	public void SpawnSnail(Transform spawnPoint)
	{
		if (_localSnail != null)
		{
			_localSnail.transform.position = spawnPoint.position;
			_localSnail.transform.rotation = spawnPoint.rotation;
			return;
		}

		if (!PhotonNetwork.inRoom)
		{
			Debug.LogError("SpawnManager: the snail can only be spawned in a room.");
			return;
		}

		_localSnail = PhotonNetwork.Instantiate(_snailPrefabName, spawnPoint.position, spawnPoint.rotation, 0);
	}
}
