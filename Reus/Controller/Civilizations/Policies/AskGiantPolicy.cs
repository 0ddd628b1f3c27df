/*
 * Creates begging tasks for a civilization. Each tick it adds an AskGiantTask when asks are few
 * compared with working guys and none is already waiting for resources. When beggars are allowed,
 * it may also add one AskFromNatureTask on a free owned patch, at most one planet-wide and only
 * after a cooldown since the last request.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Reus.Model;
using Reus.Model.Civilizations;
using Reus.Model.Civilizations.Tasks;
using QuaviBex;

namespace Reus.Controller.Civilizations.Policies
{
    [Policy(30, "Ask")]
    public class AskGiantPolicy : AbstractPolicy
    {
        public AskGiantPolicy(Civilization model)
        : base(model)
        {

        }

        protected override void Tick(GameTime gameTime)
        {
            var asks = Civilization.TaskList.OfType<AskGiantTask>();
            // The allowed share of asks is -0.2 + 0.5 * IrresponsibilityRatio. A ratio of 0.8
            // gives 0.2, so with 10 working guys a new ask comes only while there are fewer than
            // 2. With no working guys the quotient is NaN or infinity and the test fails.
            if (asks.Count() / (float) Civilization.WorkingGuys.Count() < -.2f + .5f * Civilization.IrresponsibilityRatio)
            {
                if (asks.Count(t => t.Progress == AbstractTask.TaskProgress.WaitingForRessources) < 1)
                    CreateTask(new AskGiantTask(Civilization.Planet));
            }

            
            if (!Civilization.AllowBeggars)
                return;
            // Tasks from every civilization are gathered, so an AskFromNatureTask anywhere on the
            // planet blocks a new one.
            var beggars = Civilization.Planet.Civilizations.SelectMany(c => c.TaskList);
            // Searches the radius of the wider reach span for the first owned patch outside the
            // city centre with no special asset, no challenge and non-negative elevation.
            var askPatch = Civilization.Center.GetRadialRange(Math.Max(Civilization.ReachLeft.Span, Civilization.ReachRight.Span))
                                      .Where(p => p.Owner == Civilization && !Civilization.CityCenter.Contains(p))
                                      .FirstOrDefault(p => p.SpecialAsset == null && !p.HasChallenge && p.Elevation >= 0);
            if ((beggars.OfType<AskFromNatureTask>().Any()) || Civilization.Planet.GameTime <= Civilization.Planet.Civilizations.LastRequest +
                 TimeSpan.FromSeconds(Civilization.Parameters.Growth.TimeBetweenRequests) || askPatch == null) return;
            var index = RandomHelper.NextInt32(0, 3);
            CreateTask(new AskFromNatureTask(askPatch, (CivMainStat) index));
        }

        public override float TickRate
        {
            get { return 1f; }
        }

        public override float UpdateDrift()
        {
            // The share of workforce given to asking grows with the civilization's
            // irresponsibility.
            return Drift = Civilization.Irresponsibility;
        }
    }
}
