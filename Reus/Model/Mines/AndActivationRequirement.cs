/*
 * Mine activation requirement that holds only when every child requirement holds. An empty list
 * always passes. Its listener creates a listener for each child. When any child reports a change,
 * it recomputes the whole AND. It raises its own event only when the combined result actually
 * flips, and disposing it disposes the child listeners.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework.Content;

namespace Reus.Model.Mines
{
	public class AndActivationRequirement : IMineActivationRequirement
	{
		#region Properties
		/// <summary>
		/// Child requirements are read as flattened content elements named Requirement.
		/// </summary>
		[ContentSerializer(FlattenContent = true, CollectionItemName="Requirement")]
		public IMineActivationRequirement[] Requirements
		{
			get;
			private set;
		}
		#endregion
		
		#region Ctor
		public AndActivationRequirement()
		{
			// The empty array means an AND with no requirements counts as satisfied.
			Requirements = new IMineActivationRequirement[0];
		}
		#endregion
		
		#region IMineActivationRequirement implementation

		public bool CouldActivate(MineAsset mine)
		{
			if (Requirements.Length == 0)
				return true;

			return Requirements.All(r => r.CouldActivate(mine));
		}

		public IMineActivationListener CreateListener(MineAsset mine)
		{
			return new Listener(this, mine);
		}

		private class Listener : IMineActivationListener
		{
			private readonly AndActivationRequirement requirement;
			private readonly MineAsset asset;
			private bool currentActivationState;

			private IMineActivationListener[] listeners = new IMineActivationListener[0];
			
			public Listener(AndActivationRequirement requirement, MineAsset asset)
			{
				this.requirement = requirement;
				this.asset = asset;
                
				// With no children, no child listeners are created and the event is never raised.
				// currentActivationState also stays false, even though CouldActivate returns true.
				if (requirement.Requirements.Length == 0)
					return;
				
				// The starting state is stored before subscribing. The first child change is then
				// compared against it.
				currentActivationState = requirement.CouldActivate(asset);
				
				listeners = requirement.Requirements
					.Select(r => r.CreateListener(asset))
						.ToArray();
				
				foreach (var listener in listeners)
					listener.ActivationStateChanged += OnActivationStateChanged;
			}

			private void OnActivationStateChanged(object sender, EventArgs e)
			{
				// The whole AND is re-evaluated instead of trusting the sender. If one child turns
				// true while another is still false, the result stays false and nothing is raised.
				var newState = requirement.CouldActivate(asset);
				//State changed!
				if (newState != currentActivationState)
				{
					currentActivationState = newState;
					if (ActivationStateChanged != null)
						ActivationStateChanged(this, EventArgs.Empty);
				}
			}
			
			#region IMineActivationListener implementation
			public event EventHandler ActivationStateChanged;
			
			public void Dispose ()
			{
				foreach (var listener in listeners)
					listener.Dispose();
			}
			#endregion
		}
		#endregion
	}
}
