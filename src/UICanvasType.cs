/// <summary>
/// The canvases of the UI root that elements are spawned on.
/// </summary>
public enum UICanvasType
{
    Main,
    Popup
}
