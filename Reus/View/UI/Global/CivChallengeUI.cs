/*
 * Shows one active civilization challenge: civilization name, localized description, a bar of the
 * remaining duration, two navigation buttons and a row of requirement controls. OnLoad builds the
 * children and then subscribes to the challenge's State and Progress changes. OnUnload removes the
 * same two handlers. A state change to Failed or Completed destroys the control. Progress changes
 * refresh the bar. The buttons queue select and camera actions on the shared action pump.
 */
using System;
using Reus.View.Common;
using Microsoft.Xna.Framework;
using Reus.Actions;
using Reus.Localization;
using Reus.Model;
using Reus.Model.Civilizations.Challenges;
using Reus.View.UI.Controls;
using Reus.View.UI.Detail.Challenge;
using QuaviBex.Game;
using QuaviBex.UI;
using QuaviBex.UI.Controls;

namespace Reus.View.UI.Global {
	internal class CivChallengeUI : UIControl, IRepresentation<CivChallenge> {
		private readonly CivChallenge model;
		private UserActionPump actionPump;

		private ProgressBar duration;

		public CivChallenge Model {
			get {
				return this.model;
			}
		}

		public CivChallengeUI(CivChallenge challenge, UserActionPump actionPump) {
			this.model = challenge;
			this.actionPump = actionPump;

			this.Style = "CivChallengeUI";
		}

		/// <summary>
		/// Any State change runs this check. Only the two terminal states remove the control, and
		/// other states leave it in place.
		/// </summary>
		private void OnChallengeStateChanged(object sender, PropertyChangedEventArgs<CivChallengeProperties> e) {
			if (this.Model.State == CivChallengeState.Failed ||
			    this.Model.State == CivChallengeState.Completed) {
				this.Destroy();
			}
		}

		protected override void OnLoad() {
			base.OnLoad();

			RichTextBlock civName = new RichTextBlock(null) {
				Style = "CivChallengeUI.CivName",
				Text = model.Civilization.Name
			};
			Children.Add(civName);

			RichTextBlock challengeText = new RichTextBlock(null) {
				Style = "CivChallengeUI.ChallengeName",
				Text = L.Get(model.Description.Display, model.Description.DisplayName)
			};
			Children.Add(challengeText);

			// The bar shows time left, not time elapsed. For example, with Duration 10 and
			// Progress 3 the value is 7 of a maximum of 10.
			this.duration = new ProgressBar() {
				Style = "CivChallengeUI.Duration",
				Maximum = this.Model.Duration,
				Value = this.Model.Duration - this.Model.Progress
			};
			Children.Add(this.duration);

			FancyButton completeButton = new FancyButton() {
				Style = "GlobalUI.Button.Challenge",
				X = -1f,
				Y = 12f
			};
			completeButton.Click += this.OnChallengeButtonClicked;
			this.Children.Add(completeButton);

			FancyButton cityButton = new FancyButton() {
				Style = "GlobalUI.Button.City",
				X = 302f,
				Y = 12f,
				ToolTip = this.Model.Civilization.Name
			};
			cityButton.Click += this.OnCivButtonClicked;
			this.Children.Add(cityButton);

			StackPanel requirementStack = new StackPanel() {
				Style = "CivChallengeRequirementStack",
				Orientation = Orientation.Horizontal,
				Margin = new Vector4(0, 59, 0, 0)
			};
			CreateRequirements(requirementStack);
			this.Children.Add(requirementStack);
			// The subscriptions come after the children are built, so OnProgressChanged always
			// finds duration set.
			this.Model.PropertyChanged[CivChallengeProperties.State] += this.OnChallengeStateChanged;
			this.Model.PropertyChanged[CivChallengeProperties.Progress] += this.OnProgressChanged;
		}

		private void OnProgressChanged(object sender, PropertyChangedEventArgs<CivChallengeProperties> propertyChangedEventArgs) {
			this.duration.Value = this.Model.Duration - this.Model.Progress;
		}

		/// <summary>
		/// Builds one control per requirement handle through the factory. Handles the factory
		/// returns null for are skipped and get no entry.
		/// </summary>
		private void CreateRequirements(StackPanel requirementPanel) {
			foreach (ICivChallengeRequirementHandle handle in this.Model.RequirementHandles) {
				IChallengeInfoProxy proxy = CachedChallengeInfoProxy.CreateProxy(Model, handle);
				if (proxy != null) {
					requirementPanel.VisualChildren.Add(new ChallengeRequirementControl(proxy));
				}
			}
		}
		
		protected override void OnUnload() {
			base.OnUnload();
			this.Model.PropertyChanged[CivChallengeProperties.State] -= this.OnChallengeStateChanged;
			this.Model.PropertyChanged[CivChallengeProperties.Progress] -= this.OnProgressChanged;
		}

		private void OnCivButtonClicked(object sender, EventArgs e) {
			// The patch selection is queued before the camera move, so the two run in that order.
			actionPump.Queue(new SelectPatchAction(Model.Civilization.Center));
			actionPump.Queue(
				new SetCameraTargetAction(Model.Civilization.Center, SetCameraTargetZoom.Detail, false, null, null, true));
		}

		/// <summary>
		/// Targets the challenge's own patch at spell zoom, while the city button targets the
		/// civilization centre at detail zoom.
		/// </summary>
		private void OnChallengeButtonClicked(object sender, EventArgs e) {
			actionPump.Queue(new SelectPatchAction(this.Model.Patch));
			actionPump.Queue(
				new SetCameraTargetAction(this.Model.Patch, SetCameraTargetZoom.Spell, false, null, null, true));
		}
	}
}
