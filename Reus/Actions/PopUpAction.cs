using System;
using QuaviBex.Coroutines;

namespace Reus.Actions
{
    public enum DialogBoxButtons
    {
        YesNo,
        Click,
        Ok,
        OK = Ok,
        Continue = Ok,
        NoAckNeeded = Ok
    }

    /// <summary>
    /// Members mirror the button choices; YesNo can yield Yes or No, Ok yields Ok, Click yields
    /// Click.
    /// </summary>
    public enum DialogBoxResult
    {
        Yes,
        No, 
        Ok,
        Click,
        Accept = Ok
    }

    public enum DialogBoxImagePosition
    {
        Stretch,
        Top,
        Left = Stretch
    }

    /// <summary>
    /// Every instance gets its own Future, so the sender can wait on Result for the button the
    /// player pressed.
    /// </summary>
    public class DialogBoxAction : IUserAction
    {
        /// <summary>
        /// Image defaults to null, meaning no image, and ImagePosition to Stretch, currently the
        /// only choice.
        /// </summary>
        public DialogBoxAction(string text, bool isModal, DialogBoxButtons buttons, string image = null, DialogBoxImagePosition imagePosition = DialogBoxImagePosition.Stretch)
        {
            Text = text;
            IsModal = isModal;
            Image = image;
            ImagePosition = imagePosition;
            Buttons = buttons;
            Result = new Future<DialogBoxResult>();
        }

        public Future<DialogBoxResult> Result { get; private set; }

        public DialogBoxButtons Buttons { get; private set; }

        /* What text do we show on the Dialog Box? */
        public string Text { get; private set; }

        /* Should the rest of the Action queue pause until this is answered? */
        public bool IsModal { get; private set; }

        /* Path or id of the image we should show along with the Text; null if not image */
        public string Image { get; private set; }

        /* where is the image placed? */
        public DialogBoxImagePosition ImagePosition { get; private set; }
    }
}
