/*
 * Makes the civilization panic when it is hurt. Work happens in the IsHurt handler rather than in
 * Tick, which does nothing.
 */
using QuaviBex.Extensions;
using System;
using System.Linq;
using Reus.Model.Civilizations;
using Reus.Model.Civilizations.Tasks;
using Reus.Settings.Model;

namespace Reus.Controller.Civilizations.Policies
{
    public class PanicPolicy:AbstractPolicy
    {
        private const float PanicDispatchDuration = 5f;

        private TimeSpan LastHurtTime;

        public override float TickRate
        {
            get
            {
                return PanicDispatchDuration;
            }
        }

        public PanicPolicy(Civilization model) : base(model)
        {
            // The hurt time starts ten seconds in the past.
            LastHurtTime = model.Planet.GameTime-TimeSpan.FromSeconds(10);
            Civilization.IsHurt += UpdateHurtTime;
        }

        protected override void Tick(Microsoft.Xna.Framework.GameTime gameTime)
        {
        }

        private void UpdateHurtTime(object sender, EventArgs e)
        {
            LastHurtTime = Civilization.Planet.GameTime;
            // Workers already on a PanicTask keep it, so repeated hurts don't restart their panic.
            // Every other worker gets a new task in place of its current one.
            Civilization.WorkingGuys.Where(g => !(g.Task is PanicTask)).Foreach(g=>
            {
                g.ReplaceTask(new PanicTask(Civilization.Planet));
                
            });
        }

        public override float UpdateDrift()
        {
            // Drift is pinned to 1 and never varies.
            return Drift = 1;
        }
    }
}
