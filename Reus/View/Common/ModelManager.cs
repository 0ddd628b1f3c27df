/*
 * Mirrors an observable model collection as child view objects, one per model, kept in a
 * model-to-view dictionary. Loading subscribes to the collection's change events and then creates
 * a view for each model already present; unloading unsubscribes. Change events are routed to the
 * private Add and Remove, which build views through CreateViewItem and dispose of them through
 * DestroyViewItem, both of which can be overridden. Enumeration yields the views in the
 * dictionary's order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using QuaviBex.Game;

namespace Reus.View.Common
{
	/// <summary>
	/// Keeps one child representation per object of an observable model collection: a
	/// representation is created when its model comes and destroyed when it goes.
	/// </summary>
	public class ModelManager<TModel, TView> : GameObject, IEnumerable<TView> where TView : GameObject
	{
		private readonly ObservableCollection<TModel> models;
		protected readonly Dictionary<TModel, TView> mapping = new Dictionary<TModel, TView>();

		public ModelManager(ObservableCollection<TModel> models)
		{
			this.models = models;
		}

		public TView this[TModel model]
		{
			// Throws KeyNotFoundException for a model that has no view.
			get { return this.mapping[model]; }
		}

		public TView GetRepresentationOf(TModel model)
		{
			return this.mapping[model];
		}

		protected override void OnLoad()
		{
			base.OnLoad();
			// Add skips models already mapped, so a model that is both notified and enumerated
			// still gets one view.
			this.models.CollectionChanged += this.OnModelsChanged;
			foreach (var model in this.models)
				this.Add(model);
		}

		protected override void OnUnload()
		{
			this.models.CollectionChanged -= this.OnModelsChanged;
			base.OnUnload();
		}

		/// <summary>
		/// By default the view is built by its constructor taking the model.
		/// </summary>
		protected virtual TView CreateViewItem(TModel model)
		{
			// TView needs a public constructor taking a single TModel argument; otherwise
			// Activator throws.
			return (TView)Activator.CreateInstance(typeof(TView), model);
		}

		protected virtual void DestroyViewItem(TView viewItem)
		{
			viewItem.Destroy();
		}

		private void OnModelsChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			if (e.Action == NotifyCollectionChangedAction.Reset)
			{
				// A Reset event carries no item lists, so the mapping is reconciled against the
				// collection: views whose model is gone are dropped first, then views are created
				// for unmapped models. ToList snapshots each query because Remove and Add change
				// the dictionary being queried.
				foreach (var model in this.mapping.Keys.Where(m => !this.models.Contains(m)).ToList())
					this.Remove(model);
				foreach (var model in this.models.Where(m => !this.mapping.ContainsKey(m)).ToList())
					this.Add(model);
				return;
			}
			// A Replace event fills both lists; for a Move both lists hold the same model, so its
			// view is destroyed and then rebuilt.
			if (e.OldItems != null)
				foreach (TModel model in e.OldItems)
					this.Remove(model);
			if (e.NewItems != null)
				foreach (TModel model in e.NewItems)
					this.Add(model);
		}

		private void Add(TModel model)
		{
			// Equal models share one entry, so a duplicate in the collection gets no second view.
			if (this.mapping.ContainsKey(model))
				return;
			var view = this.CreateViewItem(model);
			this.mapping.Add(model, view);
			this.Children.Add(view);
		}

		private void Remove(TModel model)
		{
			TView view;
			if (!this.mapping.TryGetValue(model, out view))
				return;
			this.mapping.Remove(model);
			this.DestroyViewItem(view);
		}

		public IEnumerator<TView> GetEnumerator()
		{
			return this.mapping.Values.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return this.GetEnumerator();
		}
	}
}
