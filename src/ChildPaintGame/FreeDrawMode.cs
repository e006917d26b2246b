namespace ChildPaintGame
{
    /// <summary>
    /// Free-draw tools; the tool buttons pass these names to the controller.
    /// </summary>
    public enum FreeDrawMode
    {
        Color,
        Eraser,
        WaterColor,
        Magic,
        Sticker
    }
}
