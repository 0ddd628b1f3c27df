/*
 * Keeps a civilization's challenges and drives their lifecycle. Inserting a challenge runs its
 * OnAdded setup and, unless the planet is deserializing, mirrors it into the civilization's
 * Challenges. Removing one takes it out of that list, removes it here, then runs OnRemoved.
 */
namespace Reus.Model.Civilizations.Challenges
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;

    public class ChallengeCollection : ObservableCollection<CivChallenge>
    {
        protected override void InsertItem(int index, CivChallenge item)
        {
            base.InsertItem(index, item);
            item.OnAdded(item.Patch, null, null);

            if (!item.Civilization.Planet.IsDeserializing)
            {
                item.Civilization.Challenges.Add(item);
            }
        }

        protected override void RemoveItem(int index)
        {
            // Captured before removal so OnRemoved can still run on the item after it leaves the
            // list.
            CivChallenge civChallenge = this[index];
            civChallenge.Civilization.Challenges.Remove(this[index]);
            base.RemoveItem(index);
            civChallenge.OnRemoved(null);
        }
    }
}
