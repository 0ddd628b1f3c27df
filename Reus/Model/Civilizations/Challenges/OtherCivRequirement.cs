using System.Linq;
using Microsoft.Xna.Framework.Content;

namespace Reus.Model.Civilizations.Challenges
{
    /// <summary>
    /// A requirement that compares the settlement with others: all settlements on the planet, or
    /// only its two neighbours, with or without itself.
    /// </summary>
    public abstract class OtherCivRequirement : ICivChallengeRequirement
    {
        [ContentSerializer(Optional = true)]
        public bool OnlyNeighbours;

        [ContentSerializer(Optional = true)]
        public bool IncludeSelf;

        public abstract ICivChallengeRequirementHandle CreateHandle(CivChallenge challenge);

        /// <summary>
        /// Checks the selection through the subclass's CheckSelection(civ, others).
        /// </summary>
        public virtual bool RequirementMet(Civilization civ)
        {
            return ((dynamic)this).CheckSelection(civ, CalculateOtherCivs(civ));
        }

        public Civilization[] CalculateOtherCivs(Civilization civ)
        {
            var others = OnlyNeighbours
                ? new[] { civ.GetNeighbour(true), civ.GetNeighbour(false) }.Where(c => c != null)
                : civ.Planet.Civilizations.Where(c => c != civ);
            return (IncludeSelf ? others.Concat(new[] { civ }) : others).Distinct().ToArray();
        }
    }
}
