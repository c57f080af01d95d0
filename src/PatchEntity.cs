/// <summary>
/// Describes a game patch: target game, version and platform type, download location, size and
/// hash.
/// </summary>
public class PatchEntity : BaseEntity
{
    public int GameId { get; set; }

    public int GameVersion { get; set; }

    public string PatchLocation { get; set; }

    public int PatchSize { get; set; }

    public string Hash { get; set; }

    public int GamePlatformType { get; set; }
}
