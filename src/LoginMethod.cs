/// <summary>
/// How the player last signed in. LoginManager stores the name under "LastLoginMethod", so the
/// names are part of the saved data. The first member is the value before any login call; it is not
/// DeviceID.
/// </summary>
public enum LoginMethod
{
    Playfab,
    Email,
    DeviceID,
    Steam,
    Facebook
}
