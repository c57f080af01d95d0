/// <summary>
/// A profile whose item is shown as a material on the snail, loaded by MaterialName.
/// </summary>
public abstract class ProfileWithSkin : BaseProfile
{
    /// <summary>
    /// Resources path of the item's material; empty for the "no item" profile, which keeps the
    /// snail's own material.
    /// </summary>
    public string MaterialName { get; private set; }

    public ProfileWithSkin(GameItem gameItem) : base(gameItem)
    {
    }

    public override BaseProfile Clone()
    {
        return (BaseProfile)MemberwiseClone();
    }

    protected override void GetAttributes()
    {
        _attributes = ProfileWithSkinData.FromJson(gameItem.CustomData);
    }

    protected override void SetAttributes()
    {
        base.SetAttributes();
        MaterialName = ((ProfileWithSkinData)_attributes).MaterialName;
    }
}
