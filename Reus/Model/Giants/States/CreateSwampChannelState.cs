using System.Collections;
using System.Linq;
using Reus.Model.Giants.Settings;
using Reus.Settings.Model;

namespace Reus.Model.Giants.States
{
    /// <summary>
    /// The channelling part of CreateSwampState, run where the giant stands: with a charge left it
    /// turns the grass, forest and watered ocean patches within the level's range into swamp.
    /// </summary>
    internal class CreateSwampChannelState : CoroutineState
    {
        public override string Name { get { return "CreateSwampChannel"; } }

        public override IEnumerator OnProcess(Giant giant)
        {
            var ability = giant.Abilities[Ability.CreateSwamp];
            if (!ability.HasCharges)
                yield break;

            IsOverridable = false;
            yield return giant.Animation.Play(AnimationNames.SwampGiant_Create_Swamp, 0.3f).WaitForEnd();
            ability.NumCharges -= 1;

            var settings = (IAbilitySettingsContainer<CreateSwampSettingsAbilityLevel, AbilitySettings>)ability.Description.AbilityFactory.Settings;
            var range = settings.GetLevel(giant, Ability.CreateSwamp).Range;
            foreach (var p in giant.Planet.Surface.GetRange(giant.Patch, range).ToArray())
            {
                var type = p.Type;
                if (type != PatchType.Grass && type != PatchType.Forest && !(type == PatchType.Ocean && p.Water > 0))
                    continue;
                if (p.Elevation < 0) p.Elevation = 0;
                if (p.Water <= 0) p.Water = 1;
                p.FertileType = PatchType.Swamp;
                p.Trigger("CreateSwamp_MakeSwamp");
            }
        }
    }
}
