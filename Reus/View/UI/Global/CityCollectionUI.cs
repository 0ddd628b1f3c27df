/*
 * Keeps one CityUI child for each civilization in a collection. On load it adds a child for every
 * civilization already present, then follows the collection's added and removed events. Each child
 * gets the shared action pump.
 */
using System.Linq;
using Reus.Model.Civilizations;
using Reus.Actions;
using Reus.View.Common;
using QuaviBex.Extensions;
using QuaviBex.UI.Controls;

namespace Reus.View.UI.Global
{
    internal class CityCollectionUI : StackPanel, IRepresentation<CivilizationCollection>
    {
        private readonly CivilizationCollection model;
        private readonly UserActionPump actionPump;

        public CivilizationCollection Model
        {
            get { return model; }
        }

        public CityCollectionUI(CivilizationCollection civs, UserActionPump actionPump)
        {
            model = civs;
            this.actionPump = actionPump;
        }

        protected override void OnLoad()
        {
            base.OnLoad();
            Model.Foreach(AddCivilization);
            Model.CivilizationAdded += OnCivilizationAdded;
            Model.CivilizationRemoved += OnCivilizationRemoved;
        }

        private void OnCivilizationAdded(object sender, CivilizationEventArgs e)
        {
            AddCivilization(e.Civilization);
        }

        private void OnCivilizationRemoved(object sender, CivilizationEventArgs e)
        {
            RemoveCivilization(e.Civilization);
        }

        private void AddCivilization(Civilization civ)
        {
            VisualChildren.Add(new CityUI(civ, actionPump));
        }

        private void RemoveCivilization(Civilization civilization)
        {
            // Matches the child by reference to its model and removes only the first match; First
            // throws InvalidOperationException if no CityUI shows that civilization.
            VisualChildren.Remove(VisualChildren.OfType<CityUI>().First(c => ReferenceEquals(c.Model, civilization)));
        }
    }
}
