/// <summary>
/// Something that makes the crosshairs bloom (accuracy falls) while it is active.
/// </summary>
public interface IAffectsAccuracy
{
	bool IsReducing { get; }
}
