/// <summary>
/// A profile whose item is shown as a model, loaded by PrefabName.
/// </summary>
public abstract class ProfileWithPrefab : BaseProfile
{
    /// <summary>
    /// Resources path of the item's model; empty for an item with no model (the "no item"
    /// profiles).
    /// </summary>
    public string PrefabName { get; private set; }

    public ProfileWithPrefab(GameItem gameItem) : base(gameItem)
    {
    }

    /// <summary>
    /// A copy of the same kind that shares the game item and the parsed data.
    /// </summary>
    public override BaseProfile Clone()
    {
        return (BaseProfile)MemberwiseClone();
    }

    protected override void GetAttributes()
    {
        _attributes = ProfileWithPrefabData.FromJson(gameItem.CustomData);
    }

    protected override void SetAttributes()
    {
        base.SetAttributes();
        PrefabName = ((ProfileWithPrefabData)_attributes).PrefabName;
    }
}
