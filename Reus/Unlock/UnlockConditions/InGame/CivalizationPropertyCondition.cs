/*
 * Fires the condition whenever a civilization's watched property changes to a value equal to
 * TriggerValue. The base condition supplies the planet's civilizations as Collection. The
 * constructor hooks every civilization already present. The added and removed callbacks keep the
 * per-property subscriptions in step as civilizations join or leave.
 */
using System;
using System.Collections.ObjectModel;
using Reus.Model;
using Reus.Model.Civilizations;

namespace Reus.Unlock.UnlockConditions.InGame
{
  internal class CivalizationPropertyCondition<T> : CollectionMonitoringCondition<Civilization> where T : class
  {
    /// <summary>
    /// Key into each civilization's PropertyChanged table, and the value the handler checks again
    /// before comparing.
    /// </summary>
    private readonly CivilizationProperties property;
    private readonly Func<Civilization, T> propertyGetter;

    public T TriggerValue { get; set; }

    public CivalizationPropertyCondition(CivilizationProperties property, Func<Civilization, T> getter)
      : base(planet => planet.Civilizations)
    {
      this.property = property;
      this.propertyGetter = getter;

      foreach (var civ in Collection)
      {
        civ.PropertyChanged[property] += OnCivPropChanged;
      }

      OnAddedAction += OnCivAdded;
      OnRemovedAction += OnCivRemoved;
    }

    private void OnCivRemoved(ObservableCollectionStats<Civilization> observableCollectionStats)
    {
      foreach (var civ in observableCollectionStats.Removed)
      {
        civ.PropertyChanged[property] -= OnCivPropChanged;
      }
    }

    private void OnCivAdded(ObservableCollectionStats<Civilization> observableCollectionStats)
    {
      foreach (var civ in observableCollectionStats.Added)
      {
        civ.PropertyChanged[property] += OnCivPropChanged;
      }
    }

    protected virtual void OnCivPropChanged(object sender, PropertyChangedEventArgs<CivilizationProperties> args)
    {
      // Re-checks the property so that only changes to the watched one are compared against
      // TriggerValue.
      if (args.Property == property)
      {
        // Values are compared with Equals, so an equal but distinct instance also matches.
        if (Equals(TriggerValue, propertyGetter((Civilization) sender)))
        {
          FireConditionFullfilledEvent();
        }
      }
    }
  }
}
