namespace Constants
{
    /// <summary>
    /// Kinds of catalog item. The names are the catalog's item classes, in lower case, parsed from
    /// the catalog as they are; they also name the icons "ItemTypeIcons/{type}".
    /// </summary>
    public enum ItemType
    {
        weapon,
        helmet,
        face,
        ears,
        eyes,
        shell,
        bag,
        tombstone,
        pickup,
        bundle,
        iap,
        lootbox
    }
}
