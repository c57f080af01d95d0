using System;

/// <summary>
/// Static front for downloading remote files by id through PlayFab's content service. The events
/// are shared, so a listener checks the file id it is given.
/// </summary>
public static class RemoteFileManager
{
    private static INetworkRemoteFileProxy _remoteFileProxy = new PlayFabRemoteFileProxy(RaiseFileFetched, RaiseFileFetchFailed);

    /// <summary>
    /// The file id and the file's bytes.
    /// </summary>
    public static event Action<string, byte[]> FileFetched;

    /// <summary>
    /// The file id and the error message.
    /// </summary>
    public static event Action<string, string> FileFetchFailed;

    public static void FetchFile(string fileId)
    {
        _remoteFileProxy.FetchFile(fileId);
    }

    private static void RaiseFileFetched(string fileId, byte[] data)
    {
        if (FileFetched != null)
        {
            FileFetched(fileId, data);
        }
    }

    private static void RaiseFileFetchFailed(string fileId, string error)
    {
        if (FileFetchFailed != null)
        {
            FileFetchFailed(fileId, error);
        }
    }
}
