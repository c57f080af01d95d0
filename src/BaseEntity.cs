/// <summary>
/// Base of the records the game exchanges with its servers (e.g. PatchEntity).
/// </summary>
public abstract class BaseEntity
{
}
