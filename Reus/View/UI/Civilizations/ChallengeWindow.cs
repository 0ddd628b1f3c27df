/*
 * Shows a civilization challenge's progress as a bar with a percentage tooltip. OnLoad builds the
 * bar, fills it, then subscribes to the challenge's Progress change event so later changes refresh
 * it. OnUnload removes that subscription.
 */
using System;
using QuaviBex.UI.Controls;
using Reus.Model.Civilizations.Challenges;

namespace Reus.View.UI.Civilizations
{
	public class ChallengeWindow : UIControl
	{
		public CivChallenge Challenge { get; private set; }
		ProgressBar progress;

		public ChallengeWindow(CivChallenge challenge)
		{
			Challenge = challenge;
			this.Style = "CivilizationWindow";
		}

		protected override void OnLoad()
		{
			base.OnLoad();

			// Maximum of 1 makes the bar read Progress as a fraction, e.g. 0.456 fills it almost
			// halfway.
			progress = new ProgressBar()
			{
				Maximum = 1,
				Style = "Civ.Health",
				ToolTip = "Progress"
			};
			// Filled once here so the bar shows current progress before any change event arrives.
			UpdateProgress();
			Children.Add(progress);

			Challenge.PropertyChanged[CivChallengeProperties.Progress] += OnProgressChanged;
		}

		void OnProgressChanged(object sender, Reus.Model.PropertyChangedEventArgs<CivChallengeProperties> e)
		{
			UpdateProgress();
		}

		protected override void OnUnload()
		{
			Challenge.PropertyChanged[CivChallengeProperties.Progress] -= OnProgressChanged;
			base.OnUnload();
		}

		void UpdateProgress()
		{
			progress.Value = Challenge.Progress;
			// F0 rounds the percentage, so 0.456 becomes "Progress: 46%".
			progress.ToolTip = string.Format("Progress: {0:F0}%", Challenge.Progress * 100);
		}  
	}
}
