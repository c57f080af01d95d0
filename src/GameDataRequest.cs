using System;
using Server.ServerModels;

/// <summary>
/// Parameters of a server script that takes one value, sent as the field Data.
/// </summary>
[Serializable]
public class GameDataRequest<T> : CloudCodeBaseRequest
{
    public T Data;

    public GameDataRequest()
    {
    }

    public GameDataRequest(T data)
    {
        Data = data;
    }
}
