/*
 * Shows details for the selected patch by hosting at most one child control, chosen from the
 * patch's state. Setting Model destroys the current child when needed, stores the new patch, then
 * builds a child if none remains. A child that unloads on its own also triggers a rebuild for the
 * same patch, but only while this window is loaded. currentControl is the shared state, and a
 * non-null value blocks creating another child.
 */
namespace Reus.View.UI.Detail
{
	using System;
	using System.Linq;

	using Microsoft.Xna.Framework;

	using QuaviBex;
	using QuaviBex.Audio;
	using QuaviBex.Game;
	using QuaviBex.Input;
	using QuaviBex.UI;
	using QuaviBex.UI.Controls;

	using Reus.View.Common;

	using Reus.Actions;
	using Reus.Model;
	using Reus.Model.Civilizations.Challenges;
	using Reus.View.UI.Detail.Asset;
	using Reus.View.UI.Detail.Challenge;
	using Reus.View.UI.Detail.Civilizations;

	/// <summary>
	/// UI window to display info about a patch that's been clicked on.
	/// </summary>
	public class DetailWindow : UIControl, IRepresentation<Patch>
	{
		private readonly IAssetRepresentationMap<Model.Asset> assetRepresentationMap;
		private readonly UserActionPump actionPump;
		private Patch selectedPatch;

		private UIControl currentControl;

		public DetailWindow(IAssetRepresentationMap<Model.Asset> assetRepresentationMap, UserActionPump actionPump)
		{
			this.assetRepresentationMap = assetRepresentationMap;
			this.actionPump = actionPump;
			this.Style = "DetailWindow";
			this.HorizontalAlignment = HorizontalAlignment.Right;
			this.VerticalAlignment = VerticalAlignment.Top;
			this.Margin = new Vector4(20.0f);
		}

		#region State (Model)

		public Patch Model
		{
			get { return this.selectedPatch; }
			set
			{
				// Reassigning the same patch does nothing, so the existing child is not rebuilt.
				if (this.selectedPatch == value)
				{
					return;
				}

				// This runs before the field is updated so the ownership comparison can still read
				// the old patch's owner.
				this.PossiblyDestroyCurrentControl(value);
				this.selectedPatch = value;

				this.CreateControlForSelection();
			}
		}

		#endregion

		private void CreateControlForSelection()
		{
			// A surviving child, such as a civilization view kept for a city center of the same
			// owner, is reused rather than duplicated.
			if (this.currentControl != null)
			{
				return;
			}

			if (this.Model != null)
			{
				// Order matters. An accepted or building challenge gets the active view, and any
				// other challenge gets the finished view. Next come city centers, and every
				// remaining patch falls back to the asset view.
				if (this.Model.HasChallenge && (this.Model.Challenge.State == CivChallengeState.ChallengeAccepted ||
					this.Model.Challenge.State == CivChallengeState.Building))
				{
					this.currentControl = new ActiveChallengeDetailWindow(this.Model.Challenge);
				}
				else if (this.Model.HasChallenge)
				{
					this.currentControl = new FinishedChallengeDetailWindow(this.Model.Challenge);
				}
				else if (this.Model.IsCityCenter)
				{
					this.currentControl = new CivilizationDetailWindow(this.Model.Owner);
				}
				else
				{

					this.currentControl = new AssetDetailWindow(this.Model, this.Model.SpecialAsset, assetRepresentationMap, actionPump);
				}
			}

			if (this.currentControl != null)
			{
				this.currentControl.Unloaded += this.OnCurrentControlUnloaded;
				this.Children.Add(this.currentControl);
			}

			this.InvalidateMeasure();
		}

		private void OnCurrentControlUnloaded(object sender, EventArgs e)
		{
			// A replacement is built only while this window itself is loaded.
			if (this.IsLoaded)
			{
				this.currentControl.Unloaded -= this.OnCurrentControlUnloaded;
				this.currentControl = null;

				this.CreateControlForSelection();
			}
		}

		private void PossiblyDestroyCurrentControl(Patch newSelection)
		{
			// Because && binds tighter than ||, the owner check applies only to the civilization
			// view. That view survives when the new selection is a city center with the same
			// owner, while the other three views are always destroyed. A null currentControl
			// matches none of the tests.
			if (this.currentControl is AssetDetailWindow ||
				this.currentControl is ActiveChallengeDetailWindow ||
				this.currentControl is FinishedChallengeDetailWindow ||
				this.currentControl is CivilizationDetailWindow && (newSelection == null || !newSelection.IsCityCenter || newSelection.Owner != this.Model.Owner))
			{
				// Detaching before Destroy keeps any resulting Unloaded event from reaching
				// OnCurrentControlUnloaded and rebuilding for the old patch.
				this.currentControl.Unloaded -= this.OnCurrentControlUnloaded;
				this.currentControl.Destroy();
				this.currentControl = null;
			}
		}

		#region State (Representation)

		protected override void OnUnload()
		{
			base.OnUnload();

			if (this.currentControl != null)
			{
				this.currentControl.Unloaded -= this.OnCurrentControlUnloaded;
				this.currentControl = null;
			}
		}

		#endregion

		#region Input

		public override bool HitTest(UIControl control, Vector2 position)
		{
			// Only the children are tested, so empty areas of the window let input pass through to
			// what lies behind.
			return this.Children.OfType<UIControl>().Any(child => child.HitTest(control, position));
		}

		protected override bool OnMousePressed(MouseButtons button, bool isDoubleClick)
		{
			// Hack to swallow input clicks. (Until we have a good way for controls to do this.)
			return true;
		}

		#endregion
	}
}
