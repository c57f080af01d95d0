namespace Enums
{
    /// <summary>
    /// Interface sounds; each name is also the clip's path under Resources/Sounds/GUI.
    /// </summary>
    public enum UISoundEffect
    {
        Click,
        Hover,
        Open,
        Close,
        Purchase,
        Error
    }
}
