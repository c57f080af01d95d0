using System.Collections.Generic;

/// <summary>
/// The game's copy of one catalog item, from which the item profiles are built.
/// </summary>
public class GameItem
{
    public string GameItemId { get; set; }

    /// <summary>
    /// The catalog's item class, the name of a Constants.ItemType.
    /// </summary>
    public string ItemType { get; set; }

    public string Title { get; set; }
    public string Description { get; set; }

    /// <summary>
    /// Price per currency; empty when the item has no price.
    /// </summary>
    public Dictionary<Enums.CurrencyType, uint> Cost { get; set; }

    /// <summary>
    /// The item's custom data, as JSON text.
    /// </summary>
    public string CustomData { get; set; }

    /// <summary>
    /// Currency granted with a bundle; null when the item grants none.
    /// </summary>
    public Dictionary<Enums.CurrencyType, uint> CurrencyBundle { get; set; }

    /// <summary>
    /// Game item ids granted with a bundle; null when the item is not a bundle.
    /// </summary>
    public List<string> BundledItemIds { get; set; }

    /// <summary>
    /// The catalog the item comes from, sent with a purchase; null means the title's primary
    /// catalog.
    /// </summary>
    public string CatalogName { get; set; }
}
