/*
 * Keeps one text plate per chat member, keyed by name in _playerNameToPlateMap. Awake subscribes
 * to ChatManager events and builds plates for everyone in the "general" channel. Connecting to
 * chat rebuilds the list and disconnecting clears it. Single join and leave events add or destroy
 * one plate each. Plates are made from the prefab under _container, and the plate whose name
 * matches the Photon player's nickname gets _selfColor.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;

public class UIActiveMembersList : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI _activeMemberPrefab;
    [SerializeField] private Color _selfColor;
    [SerializeField] private Color _modColor;

    private Dictionary<string, TextMeshProUGUI> _playerNameToPlateMap = new Dictionary<string, TextMeshProUGUI>();

    /// <summary>
    /// Virtual so subclasses can put the plates under another parent; by default they go under this
    /// object.
    /// </summary>
    protected virtual Transform _container => transform;

    private void Awake()
    {
        ChatManager.PlayerJoinedChannel += OnPlayerConnect;
        ChatManager.PlayerLeftChannel += OnPlayerDisconnect;
        ChatManager.ConnectedToChat += OnRoomJoined;
        ChatManager.DisconnectedFromChat += OnRoomLeft;
        InitializePlayerPlates();
    }

    private void OnDestroy()
    {
        ChatManager.PlayerJoinedChannel -= OnPlayerConnect;
        ChatManager.PlayerLeftChannel -= OnPlayerDisconnect;
        ChatManager.ConnectedToChat -= OnRoomJoined;
        ChatManager.DisconnectedFromChat -= OnRoomLeft;
    }

    protected virtual void InitializePlayerPlates()
    {
        // Cleared first so a rebuild never leaves plates from a previous channel list.
        Cleanup();

        foreach (string playerName in ChatManager.PlayersInChannel("general"))
        {
            AddPlayerPlate(playerName);
        }
    }

    protected virtual void OnRoomJoined()
    {
        InitializePlayerPlates();
    }

    protected virtual void OnRoomLeft()
    {
        Cleanup();
    }

    /// <summary>
    /// The channel argument is ignored, so a join reported for any channel adds a plate.
    /// </summary>
    protected virtual void OnPlayerConnect(string channel, string player)
    {
        AddPlayerPlate(player);
    }

    protected virtual void OnPlayerDisconnect(string channel, string player)
    {
        // Names with no plate are ignored, so a leave for an unknown player does nothing.
        if (_playerNameToPlateMap.TryGetValue(player, out TextMeshProUGUI playerPlate))
        {
            Destroy(playerPlate.gameObject);
            _playerNameToPlateMap.Remove(player);
        }
    }

    protected virtual TextMeshProUGUI GeneratePlayerPlate(string player)
    {
        TextMeshProUGUI playerPlateGO = Instantiate(_activeMemberPrefab, _container);
        playerPlateGO.text = player;

        if (player == PhotonNetwork.player.NickName)
        {
            playerPlateGO.color = _selfColor;
        }

        return playerPlateGO;
    }

    protected virtual void AddPlayerPlate(string player)
    {
        // Duplicate names are skipped, so a player who joins twice still has one plate.
        if (!_playerNameToPlateMap.ContainsKey(player))
        {
            TextMeshProUGUI playerPlateGO = GeneratePlayerPlate(player);
            _playerNameToPlateMap.Add(player, playerPlateGO);
        }
    }

    protected virtual void Cleanup()
    {
        // The keys are copied to a list before the loop; the map is cleared straight after, while
        // Unity removes the destroyed objects at the end of the frame.
        var playerNames = _playerNameToPlateMap.Keys.ToList();
        foreach (string name in playerNames)
        {
            Destroy(_playerNameToPlateMap[name].gameObject);
        }
        _playerNameToPlateMap.Clear();
    }
}
