/*
 * Coroutine that walks to the patch and, if a charge remains, spends it and has the settlers spawn
 * a civilization there. It plays no animation and leaves IsOverridable true throughout.
 */
using System.Collections;

namespace Reus.Model.Giants.States
{
    /// <summary>
    /// Walks to the patch and, with a charge left, has settlers found a civilization there.
    /// </summary>
    internal class CreateVillageState : CoroutineState
    {
        private readonly Reus.Settings.Model.Ability ability;
        private readonly Patch patch;

        public CreateVillageState(Reus.Settings.Model.Ability ability, Patch patch)
        {
            this.ability = ability;
            this.patch = patch;
        }

        public override string Name { get { return ability.ToString(); } }

        public override IEnumerator OnProcess(Giant giant)
        {
            yield return new MoveState(patch);
            if (!giant.Abilities[ability].HasCharges)
                yield break;

            // Charges are checked only on arrival, so if none remain then, the state ends with
            // nothing done.
            giant.Abilities[ability].NumCharges -= 1;
            giant.Planet.Civilizations.Settlers.SpawnCivilization(patch);
        }
    }
}
