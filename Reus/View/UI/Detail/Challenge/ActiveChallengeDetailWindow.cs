/*
 * Shows the detail window for a civilization challenge that is still running. Everything is built
 * in OnLoad. The settings for the challenge's visual supply the intro text and the portrait icon.
 * The dropdown holds the objectives, the landscape stats, any shared synergies and the patch
 * details. The progress bar shows the time left. OnLoad subscribes to changes in the challenge's
 * progress and state, and to the patch's challenge; OnUnload removes the same handlers. A progress
 * change refreshes the bar and its text, while completion, failure or a new patch challenge
 * destroys the window.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

using QuaviBex.UI;
using QuaviBex.UI.Controls;

using Reus.Model;
using Reus.Model.Civilizations.Challenges;
using Reus.Localization;
using Reus.View.UI.Detail.Asset;
using Reus.View.Nature;

using Reus.View.Common;

namespace Reus.View.UI.Detail.Challenge
{
	/// <summary>
	/// Represents an active challenge, including a progress bar, a portrait, and other information.
	/// </summary>
	internal class ActiveChallengeDetailWindow : UIControl, IRepresentation<CivChallenge> {

		#region Fields
		/// <summary>
		/// Set once in the constructor and returned by Model; every control and subscription in
		/// OnLoad reads from it.
		/// </summary>
		private readonly CivChallenge challenge;

		/// <summary>
		/// Null until OnLoad runs; OnProgressChanged updates it and its text, which is safe only
		/// because the handler is subscribed after both are created.
		/// </summary>
		private ProgressBar progressBar;
		private TextBlock progressBarText;
		private ChallengeRepresentationSettings challengeDescription;
		private ScaleImage portrait;
		private UIControl typeIcon;

		#endregion

		#region Properties

		public CivChallenge Model { get { return challenge; } }

		#endregion

		#region Ctor

		public ActiveChallengeDetailWindow(CivChallenge challenge) {
			this.challenge = challenge;
			Style = "DetailWindow";
		}

		#endregion

		#region Methods

		protected override void OnLoad() {
			base.OnLoad();

			var content = Environment.Services.GetService<ContentManager>();

			// The localized settings are looked up by the challenge description's Visual key, and
			// the result is kept for the portrait icon later in OnLoad.
			this.challengeDescription = content.Load<ChallengeRepresentationSettingsDatabase>(@"Settings/View/ChallengesI18n")[this.Model.Description.Visual];

			var dropdown = new StackPanel();
			dropdown.Style = "DetailWindow.DropDown";
			var objectives = new StackPanel();
			objectives.Style = "DetailWindow.Box.Overlay";
			var description = new RichTextBlock(L.Get(this.challengeDescription.ChallengeText.Parse())) {
				Margin = new Vector4(4, 4, 4, 4),
				Font = "Game",
				WrapText = true,
				HorizontalAlignment = HorizontalAlignment.Left
			};
			objectives.VisualChildren.Add(description);
			var objectivesHolder = new StackPanel {
				Orientation = Orientation.Vertical,
				HorizontalAlignment = HorizontalAlignment.Stretch
			};
			var objectivesHeader = new ContentControl() {
				Style = "Detail.Challenge.Objectives.Header",
				Content = new TextBlock(L.Get(LK.CivChallengeUI_Objectives))
			};
			objectivesHolder.VisualChildren.Add(objectivesHeader);
			// Each requirement handle becomes one objective row, in handle order. A handle whose
			// proxy comes back null gets no row.
			foreach (var handle in this.Model.RequirementHandles) {
				var proxyObject = CachedChallengeInfoProxy.CreateProxy(this.Model, handle);
				if (proxyObject != null) {
					objectivesHolder.VisualChildren.Add(new RequirementDetailControl(proxyObject));
				}
			}
			objectives.VisualChildren.Add(objectivesHolder);

			var indicators = new FlowLayoutControl();
			indicators.HorizontalAlignment = HorizontalAlignment.Left;
			indicators.Padding = new Vector4(4, 0, 4, 0);
			objectives.VisualChildren.Add(indicators);
			// Five fixed stats in this order; each pairs an icon style with a value from the
			// challenge and a localized label.
			indicators.Children.Add(new PatchTooltip.ValueChainTooltipStat("Icons.Abundance", challenge.Abundance, L.Get(LK.DataDefinition_Landscape_Abundance)));
			indicators.Children.Add(new PatchTooltip.ValueChainTooltipStat("Icons.Valuables", challenge.Valuables, L.Get(LK.DataDefinition_Landscape_Valuables)));
			indicators.Children.Add(new PatchTooltip.ValueChainTooltipStat("Icons.Mechanics", challenge.Mechanics, L.Get(LK.DataDefinition_Landscape_Mechanics)));
			indicators.Children.Add(new PatchTooltip.ValueChainTooltipStat("Icons.AbundanceRR", challenge.ApathyRR, L.Get(LK.DataDefinition_Landscape_RR_Abundance)));
			indicators.Children.Add(new PatchTooltip.ValueChainTooltipStat("Icons.Danger", challenge.Danger, L.Get(LK.DataDefinition_Landscape_Danger)));
			indicators.InvalidateMeasure();

			// The synergy header and its rows appear only when the challenge has at least one rule
			// handle.
			if (challenge.RuleHandles.Length > 0) {
				var synergyHeader = new ContentControl {
					Style = "DetailWindow.BoxHeader.Specialization",
					Content = new TextBlock(L.Get(LK.CivChallengeUI_SharedSynergies)),
					Margin = new Vector4(0, 6, 4, 0)
				};
				objectives.VisualChildren.Add(synergyHeader);
				foreach (var item in challenge.RuleHandles) {
					var line = new SynergyControl(item.Set, item);
					objectives.VisualChildren.Add(line);
				}
			}

			dropdown.VisualChildren.Add(objectives);
			dropdown.VisualChildren.Add(new PatchDetailControl(this.Model.Patch));
			Children.Add(dropdown);

			progressBar = new ProgressBar();
			this.progressBar.Style = "DetailWindow.HP";
			this.progressBar.Maximum = Model.Duration;
			// The bar counts down: its value is the time left, not the time spent. For example,
			// Duration 300 and Progress 120 give Value 180 of Maximum 300.
			this.progressBar.Value = this.Model.Duration - this.Model.Progress;
			this.progressBarText = new TextBlock(BuildProgressText());
			this.progressBarText.Style = "DetailWindow.HP.Text";
			this.progressBar.Children.Add(this.progressBarText);
			Children.Add(this.progressBar);

			var icon = challengeDescription.Icon.CreateIcon(content);

			portrait = new ScaleImage();
			portrait.Style = "DetailWindow.Portrait";
			portrait.Texture = icon.Texture;
			portrait.SourceRectangle = icon.SourceRectangle;
			portrait.Padding = new Vector4(11);
			this.Children.Add(portrait);

			typeIcon = new UIControl();
			typeIcon.Style = "DetailWindow.TypeIcon.ActiveChallenge";
			typeIcon.ToolTip = L.Get(LK.Generic_Tooltip_Challenge);
			this.Children.Add(typeIcon);

			var description2 = new ContentControl();
			description2.Content = new RichTextBlock(L.Get(Model.Description.Display.Parse()));
			description2.Style = "DetailWindow.LabelHolder";
			this.Children.Add(description2);

			// These three handlers are removed in OnUnload; a new subscription added here needs a
			// matching removal there.
			this.Model.PropertyChanged[CivChallengeProperties.Progress] += OnProgressChanged;
			this.Model.PropertyChanged[CivChallengeProperties.State] += OnStateChanged;
			Model.Patch.PropertyChanged[PatchProperties.Challenge] += OnChallengeChanged;
		}

		private void OnChallengeChanged(object sender, PropertyChangedEventArgs<PatchProperties> e) {
			// The patch now points at a different challenge, so this window no longer describes
			// it.
			Destroy();
		}

		private void OnStateChanged(object sender, PropertyChangedEventArgs<CivChallengeProperties> e) {
			// Only a final state closes the window; any other state change leaves it open.
			if (this.Model.State == CivChallengeState.Completed || this.Model.State == CivChallengeState.Failed) {
				Destroy();
			}
		}

		protected override void OnUnload() {
			base.OnUnload();
			this.Model.PropertyChanged[CivChallengeProperties.Progress] -= OnProgressChanged;
			this.Model.PropertyChanged[CivChallengeProperties.State] -= OnStateChanged;
			Model.Patch.PropertyChanged[PatchProperties.Challenge] -= OnChallengeChanged;
		}

		private void OnProgressChanged(object sender, PropertyChangedEventArgs<CivChallengeProperties> e) {
			this.progressBarText.Text = BuildProgressText();
			// Maximum is set again as well, so the bar stays correct if Duration changed since
			// load.
			this.progressBar.Maximum = Model.Duration;
			this.progressBar.Value = this.Model.Duration - this.Model.Progress;
		}

		/// <summary>
		/// The int cast truncates the time left toward zero. Above 60 it gives minutes:seconds, so
		/// 125 becomes "2:05". Exactly 60 gives "60 seconds", 1 gives "1 second", and 0 gives "0
		/// seconds".
		/// </summary>
		private string BuildProgressText() {
			int displayTime = (int)(this.Model.Duration - this.Model.Progress);
			if (displayTime > 60) {
				return string.Format("{0}:{1}", displayTime / 60, (displayTime % 60).ToString("D2"));
			}
			if (displayTime == 1) { return "1 second"; }
			return string.Format("{0} seconds", displayTime);
		}

		#endregion
	}
}
