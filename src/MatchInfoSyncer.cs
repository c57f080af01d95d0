using UnityEngine;

using System.Collections.Generic;

[RequireComponent(typeof(PhotonView))]
public class MatchInfoSyncer : Utils.PunBehaviourSingleton<MatchInfoSyncer>
{
    #region Static Functions
    public static void RecordHit(DamageInfo info)
    {
        Instance._RecordHit(info);
    }
    #endregion

    #region RPC Setup
    /// <summary>
    /// Each RPC name comes from the method name of a cached delegate, so renaming an RPC method
    /// keeps its string in step without a literal.
    /// </summary>
    private System.Action<PhotonPlayer, PhotonPlayer, int, bool, string> _rpcRecordHitMethod;
    private string RPC_RECORD_HIT
    {
        get
        {
            if (_rpcRecordHitMethod == null)
            {
                _rpcRecordHitMethod = RpcRecordHit;
            }

            return _rpcRecordHitMethod.Method.Name;
        }
    }

    private System.Action<PhotonPlayer> _rpcInitScoreRequest;
    private string RPC_INIT_SCORE_REQUEST
    {
        get
        {
            if (_rpcInitScoreRequest == null)
            {
                _rpcInitScoreRequest = RpcInitScoreRequest;
            }

            return _rpcInitScoreRequest.Method.Name;
        }
    }

    private System.Action<string> _rpcInitScoreResponse;
    private string RPC_INIT_SCORE_RESPONSE
    {
        get
        {
            if (_rpcInitScoreResponse == null)
            {
                _rpcInitScoreResponse = RpcInitScoreResponse;
            }

            return _rpcInitScoreResponse.Method.Name;
        }
    }
    #endregion

    #region Photon Callbacks
    private void Start()
    {
        if(photonView.viewID < 1)
        {
            // Set the photon view of this object to 743 since this is a special object
            photonView.viewID = 743;
        }

        // Only clients that are not the master client ask the master client for the current scores
        // and player infos, once, on start.
        if (!PhotonNetwork.isMasterClient)
        {
            photonView.RPC(RPC_INIT_SCORE_REQUEST, PhotonTargets.MasterClient, PhotonNetwork.player);
        }

        PhotonConnectionManager.Instance.PhotonPlayerConnected += PhotonPlayerConnected;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        // Skips unsubscribing when the connection manager is no longer instantiated.
        if(PhotonConnectionManager.IsInstantiated)
        {
            PhotonConnectionManager.Instance.PhotonPlayerConnected -= PhotonPlayerConnected;
        }
    }
    #endregion

    #region On Photons Methods
    /// <summary>
    /// We have to add a delay between player connected to allow the TeamManager to get the correct information
    /// for the player and their team. Unfortunately we couldn't find a better called that would allow use to guarantee
    /// that TeamId would be set for the incoming player. This now means when the player is extablished there will be a 2 
    /// second delay, now nobody will see the player till he is all set up.
    /// </summary>
    private void PhotonPlayerConnected(PhotonPlayer player)
    {
        StartCoroutine(AddPlayerAfterTeamIsSet(player));
    }

    /// <summary>
    /// Waits two seconds before looking the player up. If PlayerInfoManager is still missing after
    /// the wait, it logs an error and stops.
    /// </summary>
    private System.Collections.IEnumerator AddPlayerAfterTeamIsSet(PhotonPlayer player)
    {
        yield return new WaitForSeconds(2f);

        if(PlayerInfoManager.Instance == null)
        {
            Debug.LogError("PlayerInfoManager is null. This is a bad thing");
            yield break;
        }

        PlayerInfoManager.Instance.GetPlayerInfoByPhotonPlayer(player);
    }
    #endregion

    #region Instance Functions
    /// <summary>
    /// Calculates the proper score to give based on game rules, and sends it to all clients
    /// </summary>
    private void _RecordHit(DamageInfo info)
    {
        var attacker = info.Attacker;
        var victim = info.Victim;
        // Damage is rounded up, so 0.2 damage scores 1. A killing blow adds the configured kill
        // bonus on top.
        var damage = Mathf.CeilToInt(info.DamageAmount);

        if (info.IsKillingBlow)
        {
            damage += ConfigDataManager.GetConfigDataInt(Enums.ConfigDataKeys.killBonusScore);
        }
        
        // Sent AllViaServer so every client, the sender included, applies the hit through the same
        // RPC.
        photonView.RPC(RPC_RECORD_HIT, PhotonTargets.AllViaServer, attacker, victim, damage, info.IsKillingBlow, info.DamagingGameItemLabel);
    }

    [PunRPC]
    private void RpcRecordHit(PhotonPlayer attacker, PhotonPlayer victim, int score, bool killingBlow, string weaponId)
    {
        // Both teams are looked up before the suicide check, so a team id missing from the
        // dictionary throws here even for a suicide.
        Dictionary<int, Team> teams = TeamManager.Instance.Teams;
        var attackerTeam = teams[attacker.TeamId()];
        var victimTeam = teams[victim.TeamId()];

        // If the attacker and victim are the same player, no score is awarded.
        if (attacker == victim)
        {
            // A suicide gives the other team a kill
            if (killingBlow)
            {
                // Only team ids 0 and 1 give the other team a kill. A suicide on any other team id
                // still records the kill entry but changes no team count.
                if (victim.TeamId() == 0)
                {
                    teams[1].Kills += 1;
                }
                else if (victim.TeamId() == 1)
                {
                    teams[0].Kills += 1;
                }

                PlayerInfoManager.Instance.RecordKill(attacker.NickName, victim.NickName, new DamageInfo(){ TypeOfDamage = Enums.DamageType.BySuicide });
            }

            return;
        }

        // Score goes to the attacker's team and player. Deaths are counted only on the victim's
        // team, and only for killing blows.
        attackerTeam.Score += score;
        PlayerInfoManager.Instance.RecordScore(attacker.NickName, score);

        if(killingBlow)
        {
            attackerTeam.Kills += 1;
            victimTeam.Deaths += 1;
            PlayerInfoManager.Instance.RecordKill(attacker.NickName, victim.NickName, new DamageInfo(){ TypeOfDamage = Enums.DamageType.ByWeapon, DamagingGameItemLabel = weaponId });
        }
    }

    [PunRPC]
    private void RpcInitScoreRequest(PhotonPlayer requestor)
    {
        // Teams 0 and 1 must both exist. The reply goes only to the requesting player.
        var redScore = TeamManager.Instance.Teams[0].Score;
        var blueScore = TeamManager.Instance.Teams[1].Score;
        var scorePacket = new PlayerInfoDataPacket(redScore, blueScore, PlayerInfoManager.Instance.PlayerInfos);

        photonView.RPC(RPC_INIT_SCORE_RESPONSE, requestor, scorePacket.ToJson());
    }

    [PunRPC]
    private void RpcInitScoreResponse(string scoreInitJson)
    {
        var scorePacket = PlayerInfoDataPacket.FromJson(scoreInitJson);

        // Replaces the local player info list with the one from the packet.
        PlayerInfoManager.Instance.PlayerInfos = scorePacket.playerInfos;
        TeamManager.Instance.Teams[0].Score += scorePacket.blueTeamScore;
        TeamManager.Instance.Teams[1].Score += scorePacket.redTeamScore;
    }
    #endregion
}
