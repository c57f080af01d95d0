namespace Constants
{
    /// <summary>
    /// Grades of loot box; a loot box's custom data names its grade as text.
    /// </summary>
    public enum LootBoxLevel
    {
        Bronze,
        Silver,
        Gold
    }
}
