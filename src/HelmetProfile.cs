/// <summary>
/// A helmet.
/// </summary>
public class HelmetProfile : ProfileWithPrefab
{
    public HelmetProfile(GameItem gameItem) : base(gameItem)
    {
    }

    /// <summary>
    /// Fills _attributes with helmet data built from the game item's custom data.
    /// </summary>
    protected override void GetAttributes()
    {
        _attributes = HelmetProfileData.FromJson(gameItem.CustomData);
    }
}
