/*
 * Carries the Patch the user selected, set once at construction.
 */
using Reus.Model;

namespace Reus.Actions
{
    public class SelectPatchAction : IUserAction
    {
        public Patch Patch { get; private set; }

        public SelectPatchAction(Patch patch)
        {
            this.Patch = patch;
        }
   }
}
