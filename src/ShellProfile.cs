/// <summary>
/// A shell skin.
/// </summary>
public class ShellProfile : ProfileWithSkin
{
    /// <summary>
    /// Builds the profile from the item; attributes are read later through GetAttributes.
    /// </summary>
    public ShellProfile(GameItem gameItem) : base(gameItem)
    {
    }

    protected override void GetAttributes()
    {
        // Parses the item's CustomData JSON into ShellProfileData.
        _attributes = ShellProfileData.FromJson(gameItem.CustomData);
    }
}
