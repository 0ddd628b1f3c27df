using System.Collections;
using System.Linq;
using System.Runtime.InteropServices;
using Reus.Model.Giants.Abilities;
using Reus.Settings.Model;

namespace Reus.Model.Giants.States
{
    /// <summary>
    /// Walks to the patch, then with a charge left raises forest on the convertible patches in the
    /// level's range: each gets water if it has none, forest as its fertile type and the
    /// make-forest event.
    /// </summary>
    [Guid("6019DADC-6504-4AF0-B2F0-387388DB766F")]
    internal class CreateForestState : CoroutineState
    {
        private readonly Ability ability;
        private readonly Patch patch;
        private readonly CreateForestAbility forest;

        public CreateForestState(Ability ability, Patch patch, CreateForestAbility forest)
        {
            this.ability = ability;
            this.patch = patch;
            this.forest = forest;
        }

        public override string Name
        {
            get { return "CreateForest"; }
        }

        public override IEnumerator OnProcess(Giant giant)
        {
            yield return new MoveState(this.patch);

            if (!giant.Abilities[this.ability].HasCharges)
                yield break;

            IsOverridable = false;
            yield return giant.Animation.Play(AnimationNames.ForestGiant_Raise_Forest_Initiate, 0.3f).WaitForEnd();
            giant.Abilities[this.ability].NumCharges -= 1;

            foreach (var p in this.forest.GetRange(giant, this.patch).Where(CreateForestAbility.CanConvert).ToArray())
            {
                if (p.Water <= 0) p.Water = 1;
                p.FertileType = PatchType.Forest;
                p.Trigger(PatchEvents.CreateForest_MakeForest);
            }

            yield return giant.Animation.Play(AnimationNames.ForestGiant_Raise_Forest_Finish).WaitForEnd();
        }
    }
}
