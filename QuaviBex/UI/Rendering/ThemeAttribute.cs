/*
 * Named string value stored in a theme style's attribute list.
 */
namespace QuaviBex.UI.Rendering
{
    public class ThemeAttribute : INamedObject
    {
        public string Name { get; internal set; }
        public string Value { get; internal set; }
    }
}
