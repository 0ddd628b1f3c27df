namespace QuaviBex.Input
{
    /// <summary>
    /// Gives the keyboard and mouse whose events the game and its UI listen to.
    /// </summary>
    public interface IInputService
    {
        IKeyboard GetKeyboard();

        IMouse GetMouse();
    }
}
