/*
 * Shows an ambassador's name and where it currently is: the giant carrying it or the patch it sits
 * on. Buttons move the camera to that place. When the ambassador is not picked up, the control
 * listens for the patch type changing and for the pickup. On pickup it swaps the patch button for
 * the giant button. Both location buttons share one position, so only one is added at a time.
 */
namespace Reus.View.UI.Global
{
	using Microsoft.Xna.Framework;

	using QuaviBex.UI;
	using QuaviBex.UI.Controls;

	using Reus.View.Common;

	using Reus.Actions;
	using Reus.Localization;
	using Reus.Model;
	using Reus.View.UI.Controls;

	internal class AmbassadorUI : UIControl, IRepresentation<Ambassador>
	{
		private readonly Ambassador model;
		private UserActionPump actionPump;
		private FancyButton giantButton;
		private FancyButton patchButton;
		private TextBlock giantOrPatchBlock;
		private Patch currentPatch;

		public Ambassador Model
		{
			get { return this.model; }
		}

		public AmbassadorUI(Ambassador ambassador, UserActionPump actionPump)
		{
			this.model = ambassador;
			this.actionPump = actionPump;

			this.Style = "AmbassadorUI";
		}

		protected override void OnLoad()
		{
			base.OnLoad();

			// The definition's Display value is parsed into a localization key before lookup.
			var name = new TextBlock(L.Get(LHelper.Parse(this.Model.Definition.Display)))
			{
				HorizontalAlignment = HorizontalAlignment.Left,
				VerticalAlignment = VerticalAlignment.Center,
				Font = "GlobalUI"
			};

			// This starts empty; its text is set below once the pickup state is known.
			this.giantOrPatchBlock = new TextBlock("")
			{
				HorizontalAlignment = HorizontalAlignment.Right,
				VerticalAlignment = VerticalAlignment.Center,
				Font = "GlobalUI"
			};

			var nameControl = new UIControl
			{
				X = 33, Y = 9,
				Width = 271, Height = 21,
				Padding = new Vector4(10, 0, 10, 0),
				Children = { name, this.giantOrPatchBlock },
			};

			this.Children.Add(nameControl);

			// Both buttons are created up front so AmbassadorPickedUp can swap them later without
			// rebuilding anything.
			this.giantButton = new FancyButton();
			this.giantButton.Style = "GlobalUI.Button.Giant";
			this.giantButton.X = 303;
			this.giantButton.Y = 2;
			this.giantButton.Click += this.OnGiantButtonClicked;

			this.patchButton = new FancyButton();
			this.patchButton.Style = "GlobalUI.Button.Patch";
			this.patchButton.X = 303;
			this.patchButton.Y = 2;
			this.patchButton.Click += this.OnPatchButtonClicked;

			var ambassaddorButton = new FancyButton();
			ambassaddorButton.Style = "GlobalUI.Button.Ambassador";
			ambassaddorButton.X = -1;
			ambassaddorButton.Y = 2;

			ambassaddorButton.Click += this.OnAmbassadorButtonClicked;
			this.Children.Add(ambassaddorButton);

			// Subscriptions are made only in the not-picked-up branch, since a picked-up
			// ambassador has no patch to track.
			if (model.IsPickedUp)
			{
				Children.Add(giantButton);
				this.giantOrPatchBlock.Text = Model.Giant.Name;
			}
			else
			{
				Children.Add(patchButton);
				this.giantOrPatchBlock.Text = Model.Patch.Type.ToString();
				Model.Patch.PropertyChanged[PatchProperties.Type]+=this.PatchChanged;
				Model.PickedUp += this.AmbassadorPickedUp;

				// The patch is kept so the type handler can later be detached from this same
				// patch, and so the buttons can target it.
				currentPatch = model.Patch;
			}
		}

		private void PatchChanged(object sender, PropertyChangedEventArgs<PatchProperties> propertyChangedEventArgs)
		{
			// The type is read from the sender, which is the patch the handler was attached to.
			giantOrPatchBlock.Text = ((Patch) sender).Type.ToString();
		}

		private void AmbassadorPickedUp(object sender, PickedUpEventArgs e)
		{
			// The label switches to the giant's name. The patch type handler is detached because
			// the patch no longer describes the location.
			Children.Remove(patchButton);
			Children.Add(giantButton);
			this.giantOrPatchBlock.Text = Model.Giant.Name;
			currentPatch.PropertyChanged[PatchProperties.Type] -= this.PatchChanged;
		}

		private void OnPatchButtonClicked(object sender, System.EventArgs e)
		{
			// The patch button frames the patch at the Zoomed level, while the ambassador and
			// giant buttons use ZoomedClose.
			this.actionPump.Queue(new SetCameraTargetAction(currentPatch, SetCameraTargetZoom.Zoomed));
		}

		private void OnAmbassadorButtonClicked(object sender, System.EventArgs e)
		{
			// The ambassador button targets the stored patch while the ambassador is down, and the
			// giant's patch once it is picked up.
			if (!Model.IsPickedUp)
			{
				this.actionPump.Queue(new SetCameraTargetAction(currentPatch, SetCameraTargetZoom.ZoomedClose));
			}
			else
			{
				this.actionPump.Queue(new SetCameraTargetAction(Model.Giant.Patch, SetCameraTargetZoom.ZoomedClose));
			}
			
		}

		private void OnGiantButtonClicked(object sender, System.EventArgs e)
		{
			this.actionPump.Queue(new SetCameraTargetAction(Model.Giant.Patch, SetCameraTargetZoom.ZoomedClose));
		}
	}
}
