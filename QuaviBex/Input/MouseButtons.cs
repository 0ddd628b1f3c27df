using System;

namespace QuaviBex.Input
{
    /// <summary>
    /// Mouse buttons; a press or release may carry several at once.
    /// </summary>
    [Flags]
    public enum MouseButtons
    {
        None = 0,
        Left = 1,
        Right = 2,
        Middle = 4,
    }
}
