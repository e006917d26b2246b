namespace ChildPaintGame
{
    /// <summary>
    /// Brushes in the order that PaintController.UpdateBrush cycles through them.
    /// </summary>
    public enum BrushType
    {
        solid,
        crayon,
        waterColor,
        paint
    }
}
