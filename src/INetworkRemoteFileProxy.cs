/// <summary>
/// Downloads of files kept on the backend's content service; results go to callbacks the
/// implementation is given.
/// </summary>
public interface INetworkRemoteFileProxy
{
    void FetchFile(string fileId);
}
