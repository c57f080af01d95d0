/*
 * Chooses spawn transforms for the local player in a team match. TeamSpawn points are grouped by
 * TeamColors on first use. Each search takes the local team's points and, unless team spawns are
 * forced, the Neutral points too. It keeps the points with no player collider inside
 * MinActionRange, or all of them if none are clear. It then scores each point by living enemy
 * players within MaxActionRange and picks at random among the lowest scores. After a
 * quarter-second delay, the master client sends every extra player found overlapping at a spawn an
 * RPC that makes that client rerun the search and move its own snail.
 */
using Common.ExtensionMethods;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Common.Helpers;
using Snails;


public class TeamSpawnManager : SpawnManager
{
    /// <summary>
    /// Filled by Reset from child TeamSpawn components when the component is reset in the editor.
    /// </summary>
    [SerializeField]
    protected List<TeamSpawn> _teamSpawnPoints;

    /// <summary>
    /// Layers treated as players by every overlap test here.
    /// </summary>
    [SerializeField]
    protected LayerMask _playerLayers;

    /// <summary>
    /// Built lazily by PopulatePlayerSpawns; null means it has not been built yet.
    /// </summary>
    private Dictionary<Assets.Scripts.Common.Enums.TeamColors, List<TeamSpawn>> _playerSpawnPoints; 
        
    #region MonoBehavior Overrides
    public static TeamSpawnManager Instance { get; private set; }

    
    /// <summary>
    /// Does not call base.Awake; destroys this object when SpawnManager reports an instance and
    /// this is not Instance.
    /// </summary>
    protected override void Awake()
    {
        if (SpawnManager.IsInstantiated && Instance != this)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;
    }

    protected override void Start()
    {
        // base.Start is deferred into the coroutine, so spawning waits 0.25 seconds.
        StartCoroutine(StartAfterABit());
    }

    private IEnumerator<WaitForSeconds> StartAfterABit()
    {
        yield return new WaitForSeconds(0.25f);
        base.Start();
        if (PhotonNetwork.isMasterClient)
        {
            if (GameManager.Instance.GameMode.AllPlayersAreConnectedToMatch)
            {
                CheckForSpawnConflicts();
            }
            else
            {
                // CheckForSpawnConflicts removes itself from this event, so the check runs once.
                GameManager.Instance.GameMode.AllPlayersConnectedToMatch += CheckForSpawnConflicts;
            }
        }
    }

    private void CheckForSpawnConflicts()
    {

        GameManager.Instance.GameMode.AllPlayersConnectedToMatch -= CheckForSpawnConflicts;
        foreach (TeamSpawn teamSpawn in _teamSpawnPoints)
        {
            // Each collider found counts as one player; the first keeps its place.
            Collider[] players = Physics.OverlapSphere(teamSpawn.transform.position, teamSpawn.MinActionRange, _playerLayers);
            if (players.Length > 1)
            {
                //We don't really care which snail we move, The First will stay put(Master), and the rest will refresh their spawn points and move accordingly
                for (int i = 1; i < players.Length; ++i)
                {
                    // Each collider must carry a PhotonView; e.g. three colliders at one spawn
                    // send the RPC to the owners of the second and third.
                    PhotonPlayer player = players[i].GetComponent<PhotonView>().owner;
                    photonView.RPC("FindNewSpawnRPC", player);
                }
            }
        }
    }

    [PunRPC]
    private void FindNewSpawnRPC()
    {
        PlayerIdentification playerIdInfo = IdManager.GetPlayerIdentification(PhotonNetwork.player.ID);
        if (playerIdInfo != null)
        {
            GameObject fpsSnail = playerIdInfo.OwnerGameObject;
            if (fpsSnail != null)
            {
                Transform spawnPoint = FindPlayerSpawnPoint(true);
                if (spawnPoint != null)
                {
                    fpsSnail.transform.position = spawnPoint.position;
                    fpsSnail.transform.rotation = spawnPoint.rotation;
                }
            }
        }
    }
    #endregion

    /// <summary>
    /// Builds the groups once; with an empty list it logs an error and leaves an empty, non-null
    /// dictionary, so later calls do not retry.
    /// </summary>
    private void PopulatePlayerSpawns()
    {
        if (_playerSpawnPoints != null)
        {
            return;
        }

        _playerSpawnPoints = new Dictionary<Assets.Scripts.Common.Enums.TeamColors,List<TeamSpawn>>();

        if (_teamSpawnPoints.Count > 0)
        {
            foreach (TeamSpawn spawn in _teamSpawnPoints)
            {
                if (!_playerSpawnPoints.ContainsKey(spawn.Team))
                {
                    _playerSpawnPoints[spawn.Team] = new List<TeamSpawn>();
                }
                _playerSpawnPoints[spawn.Team].Add(spawn);
            }
        }
        else
        {
            Debug.LogError("Error: Spawn Points Not Set!");
            return;
        }
    }

    protected override void SpawnPlayer(bool forceTeamSpawn)
    {
        PopulatePlayerSpawns();
        // An empty dictionary means no spawn points were configured.
        if (_playerSpawnPoints.Count > 0)
        {
            Transform spawnTransform = FindPlayerSpawnPoint(forceTeamSpawn);
            if (spawnTransform != null)
            {
                SpawnSnail(spawnTransform);
                
            }
            else
            {
                Debug.LogError("SpawningManager: SpawnPlayer(GameObject, bool), no spawn point found! Make sure the level has spawn points on team 100, and team spawn points");
            }
        }
        else
        {
            Debug.LogError("Could not spawn player. No Player Spawn points!");
        }
    }


    /// <summary>
    /// Uses an unforced search, so Neutral points are candidates too.
    /// </summary>
    public void Respawn(GameObject player)
    {
        Transform  spawn = FindPlayerSpawnPoint(false);
        if (spawn != null)
        {
            player.transform.position = spawn.position;
            player.transform.rotation = spawn.rotation;
        }
    }

    private Transform FindPlayerSpawnPoint(bool forceTeamSpawn)
    {
        PopulatePlayerSpawns();
        // Reseeds Unity's Random from the clock on every search.
        Random.InitState((int)System.DateTime.Now.Ticks);

        List<TeamSpawn> possibleSpawnPoints = new List<TeamSpawn>();
        Assets.Scripts.Common.Enums.TeamColors playerTeamColor = PhotonNetwork.player.TeamColor();

        // When the local colour has no group, a random Blue point is returned with no clearance or
        // scoring, or null if there is no Blue point.
        if (_playerSpawnPoints.ContainsKey(playerTeamColor))
        {
            possibleSpawnPoints.AddRange(_playerSpawnPoints[playerTeamColor]);
            if (forceTeamSpawn)
            {
                return TryFindEmptySpawnPoint(possibleSpawnPoints);
            }
        }
        else
        {
            if (_playerSpawnPoints.ContainsKey(Assets.Scripts.Common.Enums.TeamColors.Blue) && _playerSpawnPoints[Assets.Scripts.Common.Enums.TeamColors.Blue].Count > 0)
            {
                Debug.LogError("SpawnManager, FindPlayerSpawnPoint(PhotonView, bool) no team spawn point found. Using defaults");
                return _playerSpawnPoints[Assets.Scripts.Common.Enums.TeamColors.Blue][Random.Range(0, _playerSpawnPoints[Assets.Scripts.Common.Enums.TeamColors.Blue].Count)].transform;
            }
            else
            {
                Debug.LogError("No Player SpawnPoints, this is bad!");
                return null;
            }
        }

        // Reached only on the unforced path, so forced searches never include Neutral points.
        if (_playerSpawnPoints.ContainsKey(Assets.Scripts.Common.Enums.TeamColors.Neutral))
        {
            possibleSpawnPoints.AddRange(_playerSpawnPoints[Assets.Scripts.Common.Enums.TeamColors.Neutral]);
        }

        return TryFindEmptySpawnPoint(possibleSpawnPoints);
    }

    /// <summary>
    /// The list must be non-empty, since Min throws on no elements. Example: scores [1, 0, 0] give
    /// a random choice between the two zero-score points.
    /// </summary>
    private Transform TryFindEmptySpawnPoint(List<TeamSpawn> spawns)
    {
        List<TeamSpawn> emptySpawns = spawns.Where(this.SpawnPointIsClear).ToList();

        if (emptySpawns.Count == 0)
        {
            // When every candidate is occupied, all of them stay in the running.
            emptySpawns = spawns;
        }

        List<float> actionPoints = emptySpawns.Select(spawnPoint => this.GetSpawnPointActionPoints(spawnPoint)).ToList();
        float minPoints = actionPoints.Min();

        List<TeamSpawn> minSpawns = new List<TeamSpawn>();
        int count = emptySpawns.Count;
        for (int i = 0; i < count; ++i)
        {
            if (actionPoints[i] == minPoints)
            {
                minSpawns.Add(emptySpawns[i]);
            }
        }

        int spawnIndex = Random.Range(0, minSpawns.Count);
        return minSpawns[spawnIndex].transform;
    }

    /// <summary>
    /// Any collider on _playerLayers within MinActionRange marks the point occupied, including the
    /// local player's own.
    /// </summary>
    private bool SpawnPointIsClear(TeamSpawn spawnPoint)
    {
        Collider[] nearbyPlayer = Physics.OverlapSphere(spawnPoint.transform.position, spawnPoint.MinActionRange, _playerLayers);
        if(nearbyPlayer != null && nearbyPlayer.Length > 0)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Adds 1 for each living player on another team within MaxActionRange of the point. E.g.
    /// enemies at 5 and 12 units with MaxActionRange 10 give a score of 1.
    /// </summary>
    private float GetSpawnPointActionPoints(TeamSpawn spawnPoint)
    {
        float actionPoints = 0.0f;
        GameObject player = null;
        Identification playerIDInfo = null;
        foreach (var team in TeamManager.Instance.Teams)
        {
            if (team.Key != PhotonNetwork.player.TeamId())
            {
                foreach (var teammate in team.Value.Teammates)
                {
                    playerIDInfo = IdManager.GetPlayerIdentification(teammate.ID);
                    if (playerIDInfo != null)
                    {
                        player = playerIDInfo.OwnerGameObject;
                        if (player != null)
                        {
                            //ignore dead players
                            Health health = player.GetComponent<Health>();
                            // Assumes every player object has a Health component.
                            if(health.IsDead)
                            {
                                continue;
                            }

                            float distance = Vector3.Distance(spawnPoint.transform.position, player.transform.position);

                            if (distance < spawnPoint.MaxActionRange)
                            {
                                actionPoints += 1.0f;
                            }
                        }

                        playerIDInfo = null;
                        player = null;
                    }
                }
            }
        }

        return actionPoints;
    }

    /// <summary>
    /// Unity calls Reset in the editor; it overwrites any manually assigned list with all child
    /// spawns.
    /// </summary>
    private void Reset()
    {
        _teamSpawnPoints = GetComponentsInChildren<TeamSpawn>().ToList();
    }
}
