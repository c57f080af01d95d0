using System.Collections.Generic;
using PlayFab.ClientModels;

/// <summary>
/// One owned instance of a game item.
/// </summary>
public class InventoryItem
{
    public string GameItemId { get; private set; }
    public string ItemInstanceId { get; private set; }

    /// <summary>
    /// The instance's own custom data; empty when it has none.
    /// </summary>
    public Dictionary<string, string> Data { get; private set; }

    /// <summary>
    /// Uses left of a consumable; null for an item that is not consumed.
    /// </summary>
    public int? RemainingUses { get; private set; }

    public InventoryItem(ItemInstance itemInstance)
    {
        GameItemId = itemInstance.ItemId;
        ItemInstanceId = itemInstance.ItemInstanceId;
        Data = itemInstance.CustomData != null
            ? new Dictionary<string, string>(itemInstance.CustomData)
            : new Dictionary<string, string>();
        RemainingUses = itemInstance.RemainingUses;
    }

    /// <summary>
    /// A copy with its own data dictionary.
    /// </summary>
    public InventoryItem(InventoryItem other)
    {
        GameItemId = other.GameItemId;
        ItemInstanceId = other.ItemInstanceId;
        Data = new Dictionary<string, string>(other.Data);
        RemainingUses = other.RemainingUses;
    }
}
