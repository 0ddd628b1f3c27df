/*
 * Base for objects attached to a patch; construction registers the item in that patch's
 * PatchItems.
 */
namespace Reus.Model
{
    public class PatchItem : IPatchItem
    {
        protected PatchItem(Patch patch)
        {
            this.Patch = patch;
            this.Patch.PatchItems.Add(this);
        }

        public Patch Patch
        {
            get;
            set;
        }

    }
}
