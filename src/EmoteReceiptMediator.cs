/*
 * Forwards each EmoteBroadcaster.EmoteTriggered call to its own EmoteReceived event, so each
 * component can listen through its own instance. The constructor subscribes it to the static
 * event.
 */
using System;

/// <summary>
/// Emote receipt mediator for reusability... Can support MP displaying...etc.
/// </summary>
public class EmoteReceiptMediator
{
    private event Action<EmoticonData, PhotonPlayer> _emoteReceived;
    public event Action<EmoticonData, PhotonPlayer> EmoteReceived
    {
        add { _emoteReceived += value; }
        remove { _emoteReceived -= value; }
    }

    public EmoteReceiptMediator()
    {
        EmoteBroadcaster.EmoteTriggered += DisplayEmote;
    }

    public void DisplayEmote(EmoticonData emoteData, PhotonPlayer sender)
    {
        // Does nothing when no one listens.
        if (_emoteReceived != null)
        {
            _emoteReceived(emoteData, sender);
        }
    }
}
