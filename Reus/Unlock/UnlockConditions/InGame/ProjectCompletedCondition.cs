/*
 * Fires when a planet challenge changes state to Completed and its name matches one of the given
 * names, ignoring case. Initialize subscribes to the challenge collection and to the State change
 * of each challenge already present. Later collection changes add or drop the per-challenge
 * subscriptions, and Uninitialize removes both kinds.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using Reus.Controller;
using Reus.Model;
using QuaviBex.Extensions;
using Reus.Model.Civilizations.Challenges;

namespace Reus.Unlock.UnlockConditions.InGame
{
  internal class ProjectCompletedCondition : InGameUnlockCondition
  {
    private readonly string[] names;
    public ProjectCompletedCondition(params string[] names)
    {
      this.names = names;
    }
    public override void Initialize(PlanetController controller)
    {
      base.Initialize(controller);
      this.controller.Planet.Challenges.CollectionChanged += OnCollectionChanged;
      this.controller.Planet.Challenges.Foreach(ListenToChallenge);
    }
    
    public override void Uninitialize()
    {
      controller.Planet.Challenges.Foreach(UnlistenToChallenge);
      controller.Planet.Challenges.CollectionChanged -= OnCollectionChanged;
      base.Uninitialize();
    }

    private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
      // A Replace event carries both NewItems and OldItems, so each list is handled independently.
      if(e.NewItems != null)
        foreach (CivChallenge challenge in e.NewItems)
          ListenToChallenge(challenge);
      if (e.OldItems != null)
        foreach (CivChallenge challenge in e.OldItems)
          UnlistenToChallenge(challenge);
    }

    private void ListenToChallenge(CivChallenge challenge)
    {
      challenge.PropertyChanged[CivChallengeProperties.State] += OnCivChallengeStateChanged;
    }

    private void UnlistenToChallenge(CivChallenge challenge)
    {
      challenge.PropertyChanged[CivChallengeProperties.State] -= OnCivChallengeStateChanged;
    }

    private void OnCivChallengeStateChanged(object sender, PropertyChangedEventArgs<CivChallengeProperties> e)
    {
      var challenge = (CivChallenge)sender;
      // Reads the challenge's current State and name. For example, the name "Alchemist" matches a
      // challenge named "ALCHEMIST" once it completes.
      if(challenge.State == CivChallengeState.Completed && names.Contains(challenge.Name, StringComparer.OrdinalIgnoreCase))
        FireConditionFullfilledEvent();
    }
  }
}
