/// <summary>
/// How rare an item is, from the "Rarity" text of its custom data; items without one are Common.
/// (The enum is Rarity; this file holds it because Rarity.cs holds the rarity colour table.)
/// </summary>
public enum Rarity
{
    Common,
    Uncommon,
    Rare,
    Epic,
    Legendary
}
