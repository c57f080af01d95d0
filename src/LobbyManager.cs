/*
 * Lobby-scene singleton that tears down any running game mode when it wakes and spawns a snail at
 * one of two inspector-set points.
 */
using UnityEngine;
using Utils;
using Snails;

public class LobbyManager : MonoBehaviourSingleton<LobbyManager>
{
	#region Private Members

    [SerializeField]
    private Transform _startingSpawnPoint;
    [SerializeField]
    private Transform _matchmakingGateSpawnPoint;
	#endregion
	#region Lifecycle

	public void Quit() 
	{
		GameManager.Instance.Quit();
	}

    protected override void Awake()
    {
        // Clears any game mode left over from a match when the lobby scene loads.
        GameManager.Instance.DestroyGameMode();
        base.Awake();
    }
    #endregion

    public void SpawnPlayerObject(Enums.LobbySpawn spawnLocation)
    {
        switch (spawnLocation)
        {
            case Enums.LobbySpawn.Starting:
                SpawnManager.Instance.SpawnSnail(_startingSpawnPoint);
                break;
            case Enums.LobbySpawn.MatchmakingGate:
                SpawnManager.Instance.SpawnSnail(_matchmakingGateSpawnPoint);
                break;
            // Any unlisted spawn value falls back to the starting point.
            default:
                SpawnManager.Instance.SpawnSnail(_startingSpawnPoint);
                break;
        }
    }

}
