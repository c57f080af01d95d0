namespace Enums
{
    /// <summary>
    /// Sorting layers for non-UI elements shown with the UI canvases; each name is used as the
    /// renderer's sorting layer name.
    /// </summary>
    public enum SortingLayers
    {
        MainNonUI,
        PopupNonUI
    }
}
