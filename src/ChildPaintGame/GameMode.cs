namespace ChildPaintGame
{
    /// <summary>
    /// Paint scene modes; the mode buttons pass these names to OnSelectMode.
    /// </summary>
    public enum GameMode
    {
        Fill,
        FreeDraw,
        Magic,
        Assisted,
        Sticker
    }
}
