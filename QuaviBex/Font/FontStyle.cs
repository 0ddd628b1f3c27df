namespace QuaviBex.Font
{
    /// <summary>
    /// The face asked of a font; a theme stores it as a byte.
    /// </summary>
    public enum FontStyle
    {
        Regular = 0,
        Bold = 1,
    }
}
