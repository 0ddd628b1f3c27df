/*
 * Pairs hint text, stored in the inherited Description, with a user action.
 */
using System;

namespace Reus.Actions
{
    public class ActionHint : Model.MissionBoard.Hint
    {
        public IUserAction Action { get; private set; }

        public ActionHint(string hintText, IUserAction action)
        {
            Description = hintText;

            Action = action;
        }
    }
}
