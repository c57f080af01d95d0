/*
 * Builds a match map: the two canvases, camera and ground, a spawn manager that holds four team
 * spawn points, a synced match-info object, and the HUD timer and end popup, then adds the shared
 * chat, settings and battle pieces. UI() runs first because every later object hangs under its
 * main or popup canvas.
 */
using Assets.Scripts.Common.Enums;
using UnityEngine;
using static Host.Build;

namespace Host
{
    internal static partial class Scenes
    {
        /// <summary>A match map: two spawn points a team, the score syncer, the timer and the end popup.</summary>
        private static void Match(string map)
        {
            (GameObject main, GameObject popups) = UI();
            Camera();
            Ground();
            GameObject spawner = Obj("TeamSpawnManager");
            // The spawner's PhotonView is given a fixed view id, while the syncer's PhotonView
            // below keeps the default.
            spawner.Add<PhotonView>().viewID = 10;
            var points = new System.Collections.Generic.List<TeamSpawn>();
            foreach (TeamColors team in new[] { TeamColors.Red, TeamColors.Blue })
            {
                for (int i = 0; i < 2; i++)
                {
                    GameObject point = Obj(team + "Spawn" + i, spawner);
                    // Red points sit at x -20 and Blue points at x 20, with each pair 5 apart on
                    // z, so Red's second point lands at (-20, 0, 5).
                    point.transform.position = new Vector3(team == TeamColors.Red ? -20f : 20f, 0f, i * 5f);
                    points.Add(point.Add<TeamSpawn>().Set("_team", team));
                }
            }
            // The mask has only the snail layer's bit set. It is built by shifting 1 left by the
            // layer index, so layer 8 would give 256.
            spawner.Add<TeamSpawnManager>().Set("_teamSpawnPoints", points).Set("_playerLayers", (LayerMask)(1 << Prefabs.SnailLayer));
            GameObject syncer = Obj("MatchInfoSyncer");
            syncer.Add<PhotonView>();
            syncer.Add<MatchInfoSyncer>();

            GameObject hud = Obj("GameModeUI", main);
            GameObject timer = Obj("Timer", hud);
            GameObject end = Obj("MatchEndPopup", popups);
            GameObject endContainer = Obj("Container", end);
            hud.Add<GameModeUIManager>()
                .Set("_inGameTimer", timer.Add<UIInGameTimer>().Set("_timerText", Label(timer, "TimerText", "")))
                .Set("_matchEndPopup", end.Add<UIMatchEndPopup>().Set("_container", endContainer)
                    .Set("_resultText", Label(endContainer, "Result", "")).Set("_scoreText", Label(endContainer, "Score", "")));

            // Passing true for inMatch makes the settings menu show its Leave match button.
            BuildChat(main, popups, true);
            BuildSettings(main, popups, true);
            BuildBattle(main, popups);
        }
    }
}
