/*
 * Coroutine for the muck bomb ability. The giant walks to the target patch; if a charge remains,
 * it plays the throw animation, spends the charge and launches a projectile view item. Once the
 * projectile finishes, a damage-over-time buff goes onto every patch in the blast radius. With no
 * charge left on arrival, the state ends without throwing.
 */
namespace Reus.Model.Giants.Abilities
{
    using System.Collections;

    using Model.Buffs;
    using Model.Giants.Settings;
    using Model.Giants.States;

    using Reus.Settings.Model;

    [System.Runtime.InteropServices.Guid("BEA14B1C-214B-420D-AFD3-4343729BCB26")]
    internal class MuckBombState : CoroutineState
    {
        private readonly Ability ability;
        private readonly Patch patch;
        private readonly IAbilitySettingsContainer<MuckBombSettingsLevel, MuckBombSettings> settings;

        public MuckBombState(Ability ability, Patch patch, IAbilitySettingsContainer<MuckBombSettingsLevel, MuckBombSettings> settings)
        {
            this.ability = ability;
            this.patch = patch;
            this.settings = settings;
        }

        public override string Name
        {
            get { return "MuckBomb"; }
        }

        public override IEnumerator OnProcess(Giant giant)
        {
            // The second argument is five patch widths as a fraction of the planet: 5 / 100 = 0.05
            // on a 100-patch planet.
            yield return new MoveState(this.patch, 5f / giant.Planet.PlanetPatchCount);

            if (giant.Abilities[this.ability].HasCharges)
            {
                MuckBombSettingsLevel level = this.settings.GetLevel(giant, this.ability);

                var context = giant.Animation.Play("Muck Bomb", 0.3f);
                yield return context.WaitForNamedEvent("ThrowBomb");

                // Marked as not overridable from the throw event onward, before the charge is
                // spent.
                this.IsOverridable = false;
                giant.Abilities[this.ability].NumCharges--;
                var muck = new MuckBomb(ItemKind.MuckBomb, giant.Position, this.patch.GetRelativeCoordinate(0.5f), giant.Planet);

                giant.Planet.ViewItems.Add(muck);
                yield return new WaitForViewItem(muck);

                this.patch.Trigger("MuckBomb_Hit");
                // The blast radius comes from the shared settings, while damage and duration come
                // from the giant's level.
                var patches = patch.GetRadialRange(this.settings.Settings.BlastRadius);
                foreach (var p in patches)
                {
                    // Duration is cut to whole seconds: a level duration of 2.9 yields 2 s.
                    p.Buffs.Add(new PatchDOTBuff(
                        duration: new System.TimeSpan(0, 0, (int)level.Duration),
                        damagePerSecondAsset: level.DamagePerSecondAsset,
                        damagePerSecondCiv: level.DamagePerSecondCiv,
                        damagePerSecondMilitary: level.DamagePerSecondMilitary,
                        damagePerSecondCivChallenge: level.DamagePerSecondCivChallenge,
                        parent: p));
                    p.Trigger("MuckBomb_PatchAcid");
                }

                yield return context.WaitForEnd(1);
            }
        }
    }
}
