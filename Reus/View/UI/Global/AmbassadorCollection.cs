/*
 * Keeps a stack panel of AmbassadorUI children in step with an observable ambassador collection,
 * one child per ambassador, each given the shared action pump. OnLoad rebuilds the children from
 * the whole collection, and after that change events add and remove single children.
 */
using System.Collections.ObjectModel;
using QuaviBex.Game;
using Reus.View.Common;
using Reus.Model;
using QuaviBex.UI.Controls;
using System.Collections.Specialized;
using System.Linq;
using Reus.Actions;

namespace Reus.View.UI.Global
{
	internal class AmbassadorCollection :  StackPanel, IRepresentation<ObservableCollection<Ambassador>>
	{
		#region Fields

		private readonly ObservableCollection<Ambassador> model;
		private UserActionPump actionPump;
		#endregion

		#region Public
		public ObservableCollection<Ambassador> Model
		{
			get { return model; }
		}


		#endregion

		#region Constructor
		public AmbassadorCollection(ObservableCollection<Ambassador> ambassadors, UserActionPump actionPump)
		{
			model = ambassadors;
			this.actionPump = actionPump;
			this.Model.CollectionChanged += ModelOnCollectionChanged;
		}
		#endregion

		#region Methods

		protected override void OnLoad()
		{
			base.OnLoad();
			// Existing AmbassadorUI children, including any added by change events before loading,
			// are removed first so the rebuild adds no duplicates.
			foreach (AmbassadorUI child in this.VisualChildren.OfType<AmbassadorUI>().ToList())
			{
				this.VisualChildren.Remove(child);
			}
			this.Model.ToList().ForEach(AddAmbassador);
		}

		private void ModelOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs notifyCollectionChangedEventArgs)
		{
			// A replace event carries both lists, so the new child is appended before the old one
			// is removed. New children always go at the end, whatever their index in the
			// collection.
			if (notifyCollectionChangedEventArgs.NewItems != null)
			{
				foreach (Ambassador ambassador in notifyCollectionChangedEventArgs.NewItems)
				{
					AddAmbassador(ambassador);
				}
			}
			if (notifyCollectionChangedEventArgs.OldItems != null)
			{
				foreach (Ambassador ambassador in notifyCollectionChangedEventArgs.OldItems)
				{
					RemoveAmbassador(ambassador);
				}
			}
		}

		private void AddAmbassador(Ambassador ambassador)
		{
			this.VisualChildren.Add(new AmbassadorUI(ambassador, this.actionPump));
		}

		private void RemoveAmbassador(Ambassador ambassador)
		{
			// First throws if no child shows this ambassador, so every removed ambassador must
			// have been added.
			this.VisualChildren.Remove(
				this.VisualChildren
					.OfType<AmbassadorUI>()
					.First(c => c.Model == ambassador));
		}
		#endregion
	}
}
