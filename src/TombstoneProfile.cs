using UnityEngine;

/// <summary>
/// The tombstone left where the snail dies, tinted by the HexValue of its data.
/// </summary>
public class TombstoneProfile : ProfileWithPrefab
{
    /// <summary>
    /// The tint; white when the data gives none.
    /// </summary>
    public Color Color { get; private set; }

    public TombstoneProfile(GameItem gameItem) : base(gameItem)
    {
    }

    protected override void GetAttributes()
    {
        _attributes = TombstoneProfileData.FromJson(gameItem.CustomData);
    }

    protected override void SetAttributes()
    {
        base.SetAttributes();
        Color = HexColor.Parse(((TombstoneProfileData)_attributes).HexValue, Color.white);
    }
}
