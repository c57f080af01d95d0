using System.Collections.Generic;
using UnityEngine;

namespace Constants
{
    /// <summary>
    /// The game's scenes. A match map's scene name is also the Resources path of its picture and
    /// is stored in the room property "Level".
    /// </summary>
    public static class SceneNames
    {
        public enum Scenes
        {
            Bootloader,
            Lobby,
            Matchmaking,
            Garden,
            Rooftops
        }

        /// <summary>
        /// The scenes a match can be played on.
        /// </summary>
        private static readonly Scenes[] _maps = { Scenes.Garden, Scenes.Rooftops };

        private static readonly Dictionary<string, string> _friendlyNames = new Dictionary<string, string>
        {
            { Scenes.Garden.ToString(), "The Garden" },
            { Scenes.Rooftops.ToString(), "Rooftops" }
        };

        public static string GetRandomMap()
        {
            return _maps[Random.Range(0, _maps.Length)].ToString();
        }

        /// <summary>
        /// The name shown to players; a scene without one shows its scene name.
        /// </summary>
        public static string GetSceneFriendlyName(string sceneName)
        {
            string friendlyName;
            if (sceneName != null && _friendlyNames.TryGetValue(sceneName, out friendlyName))
            {
                return friendlyName;
            }
            return sceneName;
        }
    }
}
