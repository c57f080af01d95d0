using TMPro;
using UnityEngine;
using UnityEngine.Headless;
using UnityEngine.UI;
using static Host.Build;

namespace Host
{
    internal static partial class Scenes
    {
        /// <summary>
        /// Each scene is built only when it is loaded under its name.
        /// </summary>
        static partial void RegisterOthers()
        {
            Engine.RegisterScene("Lobby", Lobby);
            Engine.RegisterScene("Matchmaking", Matchmaking);
            foreach (string map in new[] { "Garden", "Rooftops" })
            {
                // Each map name builds its own Match. The foreach variable is fresh on each pass,
                // so "Garden" and "Rooftops" stay apart.
                Engine.RegisterScene(map, () => Match(map));
            }
        }

        /// <summary>The lobby: two spawn points, the snails' name tags, the HUD and the news and battle buttons.</summary>
        private static void Lobby()
        {
            (GameObject main, GameObject popups) = UI();
            Camera();
            Ground();
            GameObject lobby = Obj("LobbyManager");
            GameObject start = Obj("StartingSpawn", lobby);
            GameObject gate = Obj("MatchmakingGateSpawn", lobby);
            // The gate spawn is 10 m along x from the starting spawn at the origin.
            gate.transform.position = new Vector3(10f, 0f, 0f);
            lobby.Add<LobbyManager>().Set("_startingSpawnPoint", start.transform).Set("_matchmakingGateSpawnPoint", gate.transform);
            GameObject spawner = Obj("SpawnManager");
            spawner.Add<PhotonView>();
            // Snails spawn at the lobby's starting spawn unless told otherwise.
            spawner.Add<SpawnManager>().Set("_defaultSpawnPoint", start.transform);

            // The name tag is built once as an asset, and the manager copies it for each snail.
            Obj("NameTags", main).Add<LobbyPlayerUIManager>().Set("_playerInfoPrefab", Prefabs.SceneAsset("Scene/NameTag", () =>
            {
                GameObject tag = Obj("NameTag");
                return tag.Add<UILobbyPlayerInfo>().Set("_nameText", Label(tag, "Name", "")).gameObject;
            }).GetComponent<UILobbyPlayerInfo>());
            Label(main, "PlayerName", "").gameObject.Add<SetDisplayNameOnAwake>();
            Obj("InfoMessage", main).Add<LobbyInfoMessageController>().Set("_messageText", Label(main, "InfoMessageText", ""));
            Obj("TV", main).Add<UITVDisplayController>().Set("_fileId", "lobby/tv.png");
            Button(main, "BattleButton", "Battle").gameObject.Add<UIBattleButton>();

            ToggledUI news = Panel<ToggledUI>(main, "NewsPanel", "News").Set("_hideOnEscape", true);
            GameObject plates = news.transform.Find("Container").gameObject;
            // News plates are placed under the panel's Container.
            news.gameObject.Add<UINewsDisplay>().Set("_toggledUI", news).Set("_container", plates.transform)
                .Set("_loadingSpinner", Label(main, "NewsSpinner", "Fetching news...").gameObject)
                .Set("_newsPlatePrefab", Prefabs.SceneAsset("Scene/NewsPlate", () =>
                {
                    GameObject plate = Obj("NewsPlate");
                    return plate.Add<UINewsPlate>().Set("_messageText", Label(plate, "Message", "")).Set("_image", Obj("Image", plate).Add<Image>())
                        .Set("_loadingOverlay", Obj("Loading", plate)).gameObject;
                }).GetComponent<UINewsPlate>());
            // Both components point at the same panel: one opens it, the other colours the button
            // while it is active.
            Button newsButton = Button(main, "NewsButton", "News");
            newsButton.gameObject.Add<OpenToggledUIButton>().Set("_toggledUI", news);
            newsButton.gameObject.Add<LobbyLeftSideButton>().Set("_toggledUI", news).Set("_activeColor", Color.yellow)
                .Set("_buttonImage", newsButton.gameObject.Add<Image>());

            Tutorial(main);
            // Passing false keeps the leave-match button hidden in the lobby.
            BuildChat(main, popups, false);
            BuildSettings(main, popups, false);
            BuildShop(main, popups);
        }

        /// <summary>The matchmaking room screen and the way back to the lobby.</summary>
        private static void Matchmaking()
        {
            (GameObject main, GameObject popups) = UI();
            Camera();
            GameObject screen = Obj("Matchmaking", main);
            GameObject searching = Label(screen, "Searching", "Searching for a match...").gameObject;
            GameObject found = Obj("MatchFound", screen);
            GameObject countdown = Obj("Countdown", screen);
            screen.Add<UIMatchmakingController>()
                .Set("_searchingDisplay", searching)
                .Set("_matchFoundDisplay", found)
                .Set("_roomNameText", Label(found, "RoomName", ""))
                .Set("_playerCount", Label(found, "PlayerCount", ""))
                .Set("_mapName", Label(found, "MapName", ""))
                .Set("_countdownDisplay", countdown)
                .Set("_countdownTimerText", Label(countdown, "CountdownText", ""));
            Button(main, "BackToLobbyButton", "Back to lobby").gameObject.Add<BackToLobbyButton>();
        }

        /// <summary>The floor the snails stand on.</summary>
        private static void Ground()
        {
            GameObject ground = Obj("Ground");
            // The box is 1 m high and centred at y -0.5, so its top is at y 0, where the snails
            // stand. It is 100 m square.
            ground.transform.position = new Vector3(0f, -0.5f, 0f);
            ground.Add<BoxCollider>().size = new Vector3(100f, 1f, 100f);
        }

        private static void Camera()
        {
            // The MainCamera tag is what Camera.main looks for.
            GameObject camera = Obj("Main Camera", tag: "MainCamera");
            // The camera stands 3 m up and 10 m back from the origin.
            camera.transform.position = new Vector3(0f, 3f, -10f);
            camera.Add<UnityEngine.Camera>();
        }
    }
}
