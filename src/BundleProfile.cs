using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A kit of items sold together for real money as a Steam DLC.
/// </summary>
public class BundleProfile : BaseProfile
{
    /// <summary>
    /// The kit's tile colour; white when the data gives none.
    /// </summary>
    public Color BackgroundColor { get; private set; }

    /// <summary>
    /// The Steam app id of the DLC that sells the kit.
    /// </summary>
    public uint DLCAppId { get; private set; }

    /// <summary>
    /// The profiles of the items in the kit that this game version knows, in the catalog's order.
    /// </summary>
    public IEnumerable<BaseProfile> BundledItems
    {
        get
        {
            List<BaseProfile> items = new List<BaseProfile>();
            if (gameItem.BundledItemIds == null)
            {
                return items;
            }

            foreach (string gameItemId in gameItem.BundledItemIds)
            {
                BaseProfile profile = ProfileManager.Instance.GetUnknownProfile(gameItemId);
                if (profile != null)
                {
                    items.Add(profile);
                }
            }
            return items;
        }
    }

    public BundleProfile(GameItem gameItem) : base(gameItem)
    {
    }

    public BundleProfile(BundleProfile profile) : base(profile)
    {
    }

    public override BaseProfile Clone()
    {
        return new BundleProfile(this);
    }

    protected override void GetAttributes()
    {
        _attributes = BundleProfileData.FromJson(gameItem.CustomData);
    }

    protected override void SetAttributes()
    {
        base.SetAttributes();
        BundleProfileData attributes = (BundleProfileData)_attributes;
        BackgroundColor = HexColor.Parse(attributes.BackgroundHexColor, Color.white);
        DLCAppId = attributes.DLCAppId;
    }
}
