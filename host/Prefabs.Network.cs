using System;
using UnityEngine;
using UnityEngine.Headless;
using static Host.Build;

namespace Host
{
    internal static partial class Prefabs
    {
        /// <summary>A prefab that a scene references (a list entry, a tag): registered under a path and loaded.</summary>
        public static GameObject SceneAsset(string path, Func<GameObject> build)
        {
            Engine.RegisterPrefab(path, build);
            return Resources.Load<GameObject>(path);
        }

        static partial void RegisterNetwork()
        {
            Engine.RegisterPrefab("Snail", Snail);
            Engine.RegisterPrefab("UIMatchLoadingPopup", MatchLoadingPopup);
        }

        /// <summary>The networked snail; each part of the game adds its own parts to it.</summary>
        private static GameObject Snail()
        {
            GameObject snail = Obj("Snail", tag: "Player");
            snail.Add<PhotonView>();
            snail.Add<CapsuleCollider>();
            snail.Add<Rigidbody>();
            snail.Add<NetworkedSnailController>().Set("_snail", snail.Add<SnailController>());
            snail.Add<Health>();
            AddBattleParts(snail);
            AddEquipmentSlots(snail);
            AddEmoteBubble(snail);
            return snail;
        }

        /// <summary>The map, its name and four plates a team (hidden until a player fills one).</summary>
        private static GameObject MatchLoadingPopup()
        {
            GameObject popup = Obj("UIMatchLoadingPopup");
            UIMatchLoadingPopup loading = popup.Add<UIMatchLoadingPopup>().Set("_mapName", Label(popup, "MapName", ""));
            foreach (string team in new[] { "blue", "red" })
            {
                var plates = new System.Collections.Generic.List<UIMatchLoadingPlate>();
                for (int i = 0; i < 4; i++)
                {
                    GameObject plate = Obj(team + "Plate" + i, popup);
                    plates.Add(plate.Add<UIMatchLoadingPlate>().Set("_playerName", Label(plate, "Name", "")).Set("_weaponName", Label(plate, "Weapon", "")));
                    plate.SetActive(false);
                }
                loading.Set("_" + team + "TeamPlayerPlates", plates);
            }
            return popup;
        }
    }
}
