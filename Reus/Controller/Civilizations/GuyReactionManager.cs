/*
 * Makes working guys near a giant react when that giant switches to an ability state that defines
 * guy reactions. The constructor hooks every giant already on the planet and listens to the
 * planet's giant collection, so later additions and removals are hooked and unhooked through
 * AddGiant and RemoveGiant. Each hook watches only the ActiveState property. When it changes,
 * every working guy of every civilization inside the giant's range has its current task replaced
 * by a reaction task with a randomly chosen reaction.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Reus.Model;
using Reus.Model.Civilizations;
using Reus.Model.Civilizations.Tasks;
using Reus.Model.Giants;
using Reus.Model.Giants.Abilities;
using Reus.Model.Giants.States;
using Reus.Settings.Model;
using QuaviBex.Extensions;

namespace Reus.Controller.Civilizations
{
    public class GuyReactionManager
    {
        /// <summary>
        /// Mirrors the giants this manager is subscribed to, kept in step by AddGiant and
        /// RemoveGiant.
        /// </summary>
        private readonly List<Giant> giants;

        public GuyReactionManager(Planet planet)
        {
            giants = new List<Giant>();
            Planet = planet;
            planet.Giants.Foreach(AddGiant);
            planet.Giants.CollectionChanged += OnGiantCollectionChanged;
        }

        public Planet Planet { get; set; }

        private void OnGiantCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Removals run before additions, so an event that carries both old and new items
            // unhooks the old giants first.
            if (e.OldItems != null) e.OldItems.OfType<Giant>().Foreach(RemoveGiant);
            if (e.NewItems != null) e.NewItems.OfType<Giant>().Foreach(AddGiant);
        }

        private void AddGiant(Giant giant)
        {
            giants.Add(giant);
            giant.PropertyChanged[GiantProperties.ActiveState] += MakeGuysRespondTo;
        }

        private void RemoveGiant(Giant giant)
        {
            giant.PropertyChanged[GiantProperties.ActiveState] -= MakeGuysRespondTo;
            giants.Remove(giant);
        }

        private void MakeGuysRespondTo(object sender, PropertyChangedEventArgs<GiantProperties> e)
        {
            var giant = sender as Giant;
            // Any sender that is not a Giant is an error here, since every subscription is made on
            // a giant.
            if (giant == null) throw new System.NullReferenceException("Guys can only respond to events from a giant");
            var abilityState = giant.ActiveState as IAbilityState;
            // Non-ability states, and abilities with an empty reaction list, leave guys untouched.
            if (abilityState == null) return;
            if (abilityState.Settings.Settings.GuyReactions.Length <= 0) return;
            // Ranged abilities supply their own range around the giant's patch; otherwise the
            // surface range of 1 around that patch is used.
            var giantRange = abilityState is IActiveRangeAbility ? ((IActiveRangeAbility)abilityState).GetRange(giant, giant.Patch, 1) : Planet.Surface.GetRange(giant.Patch, 1);
            // The query is lazy and only runs when the Foreach below walks it.
            var guys = Planet.Civilizations.SelectMany(c => c.WorkingGuys).Where(g => giantRange.Contains(Planet.Surface[g.PatchIndex]));
            guys.Foreach(g => SetReactionTask(g, abilityState.Settings.Settings.GuyReactions, giant.Patch));
        }

        private void SetReactionTask(Guy guy, IEnumerable<GuyReaction> guyReactions, Patch patch)
        {
            // Each guy gets its own shuffle, so neighbouring guys can get different reactions; the
            // caller's length check keeps First from seeing an empty list.
            var task = new ReactionTask(Planet, patch, guyReactions.Shuffle(QuaviBex.RandomHelper.Random).First());
            guy.ReplaceTask(task);
        }
    }
}
