/*
 * Button that differs from ButtonBase only by applying the "Button" style.
 */
namespace QuaviBex.UI.Controls
{
    using Game;
    using Input;

    public class Button : ButtonBase
    {
        public Button()
        {
            Style = "Button";
        }
    }
}
