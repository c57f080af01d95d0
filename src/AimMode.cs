/// <summary>
/// How the camera aims: from behind and above the snail, or from the snail's own eyes.
/// </summary>
public enum AimMode
{
	ThirdPerson,
	FirstPerson
}
