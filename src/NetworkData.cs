/// <summary>
/// Base for payloads that flatten into an object array; both constructors are empty.
/// </summary>
public abstract class NetworkData
{
    #region Abstract Functions
    public abstract object[] ToData();
    #endregion

    #region Init
    public NetworkData()
    {

    }

    public NetworkData(object[] data)
    {

    }
    #endregion
}
