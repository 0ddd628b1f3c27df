/*
 * Lists the open challenges of a challenge collection as a stack of per-challenge controls.
 * Challenges already present are added on load. New ones appear only when their own Added event
 * fires, and items removed from the collection lose their controls.
 */
namespace Reus.View.UI.Global
{
	using System.Collections.Specialized;
	using System.Linq;

	using QuaviBex.UI.Controls;

	using Reus.View.Common;

	using Reus.Actions;
	using Reus.Model.Civilizations.Challenges;

	internal class CivChallengeCollection : StackPanel, IRepresentation<ChallengeCollection>
	{
		private readonly ChallengeCollection model;
		private readonly UserActionPump actionPump;

		public ChallengeCollection Model
		{
			get { return this.model; }
		}

		protected override void OnLoad()
		{
			base.OnLoad();

			// Each challenge present at load is passed on. AddCivChallenge skips failed, completed
			// or already shown ones.
			this.Model.ToList().ForEach(this.AddCivChallenge);
		}

		public CivChallengeCollection(ChallengeCollection model, UserActionPump actionPump)
		{
			this.model = model;
			this.actionPump = actionPump;
			// This subscribes in the constructor, so collection changes are tracked even before
			// the panel loads.
			this.model.CollectionChanged += this.ModelOnCollectionChanged;
		}

		private void ModelOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs notifyCollectionChangedEventArgs)
		{
			if (notifyCollectionChangedEventArgs.NewItems != null)
			{
				// A new item is not shown yet; it waits for its own Added event.
				foreach (CivChallenge challenge in notifyCollectionChangedEventArgs.NewItems)
				{
					challenge.Added += this.OnChallengeAdded;
				}
			}

			if (notifyCollectionChangedEventArgs.OldItems != null)
			{
				foreach (CivChallenge challenge in notifyCollectionChangedEventArgs.OldItems)
				{
					// The control is removed and the handler is detached. A challenge removed
					// before its Added event fires therefore never appears.
					this.RemoveChallenge(challenge);
					challenge.Added -= this.OnChallengeAdded;
				}
			}
		}

		private void OnChallengeAdded(object sender, Model.AssetAddedEventArgs e)
		{
			var challenge = (CivChallenge)sender;
			this.AddCivChallenge(challenge);
			// The handler detaches itself, so each challenge is added from its event at most once.
			challenge.Added -= this.OnChallengeAdded;
		}

		private void AddCivChallenge(CivChallenge challenge)
		{
			// The duplicate check lets both OnLoad and OnChallengeAdded call this for the same
			// challenge without showing it twice.
			if (challenge.State != CivChallengeState.Failed && challenge.State != CivChallengeState.Completed
				&& !this.VisualChildren.OfType<CivChallengeUI>().Any(c => c.Model == challenge))
			{
				this.VisualChildren.Add(new CivChallengeUI(challenge, this.actionPump));
			}
		}

		private void RemoveChallenge(CivChallenge challenge)
		{
			UIControl control = this.VisualChildren.OfType<CivChallengeUI>().FirstOrDefault(c => c.Model == challenge);
			if (control != null)
			{
				this.VisualChildren.Remove(control);
			}
		}
	}
}
