/*
 * Networked singleton that relays emotes. BroadcastEmote sends an RPC to every client in the room,
 * and on each client RpcTriggerEmote looks up the emote's data and raises the static
 * EmoteTriggered event with the sender. Requests are dropped when no instance exists or the local
 * player is not in a room.
 */
using UnityEngine;
using Utils;
using System;

/// <summary>
/// Handles relaying emote requests and receipts.
/// </summary>
[RequireComponent(typeof(PhotonView))]
public class EmoteBroadcaster : PunBehaviourSingleton<EmoteBroadcaster>
{
    [SerializeField]
    private EmoticonList _emoteList;
   
    /// <summary>
    /// Static, so listeners can subscribe without holding a reference to the singleton instance.
    /// </summary>
    private static event Action<EmoticonData, PhotonPlayer> _emoteTriggered;
    public static event Action<EmoticonData, PhotonPlayer> EmoteTriggered
    {
        add { _emoteTriggered += value; }
        remove { _emoteTriggered -= value; }
    }

    private static void RaiseEmoteTriggered(EmoticonData emoteData, PhotonPlayer sender)
    {
        if (_emoteTriggered != null)
        {
            _emoteTriggered(emoteData, sender);
        }
    }

    public static void BroadcastEmote(Constants.Emote type)
    {
        if (IsInstantiated)
        {
            Instance.OnEmoteRequested(type);
        }
    }

    public static Sprite GetSpriteByType(Constants.Emote type)
    {
        // Returns null when no instance exists.
        return IsInstantiated ? Instance._emoteList.GetByType(type).sprite : null;
    }

    private void OnEmoteRequested(Constants.Emote type)
    {
        if (PhotonNetwork.inRoom)
        {
            // PhotonTargets.All includes the sending client, so its own listeners also see the
            // emote.
            photonView.RPC("RpcTriggerEmote", PhotonTargets.All, PhotonNetwork.player, type);
        }
    }

    [PunRPC]
    private void RpcTriggerEmote(PhotonPlayer sender, Constants.Emote type)
    {
        RaiseEmoteTriggered(_emoteList.GetByType(type), sender);
    }
}
