using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Loads the game's scenes. LoadBootloader leaves the Photon room, goes back to the first scene and
/// keeps the reason, which the Bootloader shows. A match map loads with Photon's message queue held, so that nothing sent
/// by the room lands in the scene being left.
/// </summary>
public static class SceneLoader
{
    private const string BOOTLOADER_SCENE = "Bootloader";
    private const string LOBBY_SCENE = "Lobby";
    private const string MATCHMAKING_SCENE = "Matchmaking";

    /// <summary>
    /// Why the game last went back to the Bootloader; null once another scene is loaded.
    /// </summary>
    public static string BootloaderReason { get; private set; }

    public static void LoadBootloader(string reason)
    {
        Debug.LogFormat("[SceneLoader] Back to the start: {0}", reason);
        BootloaderReason = reason;
        // The room is left too, so that the next login can join a lobby room again.
        if (PhotonNetwork.inRoom)
        {
            PhotonNetwork.LeaveRoom();
        }
        SceneManager.LoadScene(BOOTLOADER_SCENE);
    }

    public static void LoadLobby()
    {
        BootloaderReason = null;
        SceneManager.LoadScene(LOBBY_SCENE);
    }

    public static void LoadMatchmaking()
    {
        BootloaderReason = null;
        SceneManager.LoadScene(MATCHMAKING_SCENE);
    }

    /// <summary>
    /// Loads a match map (a Constants.SceneNames map scene).
    /// </summary>
    public static void LoadMap(string mapSceneName)
    {
        BootloaderReason = null;
        PhotonNetwork.LoadLevel(mapSceneName);
    }
}
