namespace beltenix.Controls.BadgeView
{
    /// <summary>
    /// The corner a badge sits in.
    /// </summary>
    public enum Position
    {
        TopLeft,
        TopRight,
        BottomLeft,
        BottomRight
    }
}
