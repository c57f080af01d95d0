using UnityEngine;
using UnityEngine.UI;
using static Host.Build;

namespace Host
{
    internal static partial class Prefabs
    {
        /// <summary>The chat's and emotes' pieces are scene assets (Scenes.Chat.cs); nothing is loaded by path.</summary>
        static partial void RegisterChat()
        {
        }

        /// <summary>The bubble over a snail that shows its owner's emotes to the other players.</summary>
        static partial void AddEmoteBubble(GameObject snail)
        {
            GameObject bubble = Obj("EmoteBubble", snail);
            bubble.Add<CanvasGroup>().alpha = 0f;
            bubble.Add<EmoteBubble>().Set("_photonView", snail.GetComponent<PhotonView>())
                .Set("_emoteImage", Obj("EmoteImage", bubble).Add<Image>())
                .Set("_maxAlpha", 1f).Set("_displayTime", 2f).Set("_fadeTime", 0.25f);
        }
    }
}
