/// <summary>
/// Conversions of text read from data.
/// </summary>
public static class StringExtensions
{
    /// <summary>
    /// The member of T with this name; throws for a name T does not have.
    /// </summary>
    public static T ToEnum<T>(this string value) where T : struct
    {
        return Enum<T>.Parse(value);
    }
}
