/// <summary>
/// Typed parsing of enum names, e.g. Enum&lt;Rarity&gt;.Parse("Rare").
/// </summary>
public static class Enum<T> where T : struct
{
    /// <summary>
    /// The member with exactly that name; throws for a name T does not have.
    /// </summary>
    public static T Parse(string value)
    {
        return (T)System.Enum.Parse(typeof(T), value);
    }
}
