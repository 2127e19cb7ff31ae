namespace HDViewSL
{
    /// <summary>
    /// Display mode for the viewer.
    /// </summary>
    public enum DisplayMode
    {
        /// <summary>
        /// Normal is zero, so it is default(DisplayMode).
        /// </summary>
        Normal = 0,
        Horizontal360,
        Vertical360
    }
}
