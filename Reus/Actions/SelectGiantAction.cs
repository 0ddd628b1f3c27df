/*
 * Selects a giant, adding nothing beyond the base GiantAction's giant.
 */
using Reus.Model;
using Reus.Model.Civilizations;
using Reus.Model.Giants;

namespace Reus.Actions
{
    public class SelectGiantAction : GiantAction
    {
        public SelectGiantAction(Giant giant)
            : base(giant)
        {
        }
    }
}
