/*
 * Hosts the game's whole view as a drawable component. Initialize builds the UI renderer and root
 * UIScreen, links them both ways, and adds a GameplayScreen for the planet model as a child. Each
 * Update first drains the received action pump and then updates the UI, so actions received before
 * the frame are applied before the UI reacts. Draw renders the UI, and Dispose tears down the
 * screen and renderer. Camera state serialization and GameEnvironment go to the gameplay screen,
 * so they need Initialize to have run first.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Reus.Actions;
using Reus.Model;
using Reus.Model.Civilizations;
using Reus.Settings.Model;
using Reus.Settings.View;
using QuaviBex;
using QuaviBex.Audio;
using QuaviBex.Font;
using QuaviBex.Game;
using QuaviBex.Game2D;
using QuaviBex.Graphics;
using QuaviBex.Input;
using QuaviBex.UI.Controls;

namespace Reus.View
{
	public class ViewComponent : DrawableGameComponent
	{
		private Planet model;
		private UIScreen ui;
		private InputManager inputManager;
		private GameplayScreen gameScreen;
		private AudioManager audioManager;
		private UI.Renderer uiRenderer;

		/// <summary>
		/// Guards Draw against running before the UI has had any update.
		/// </summary>
		private bool hasUpdatedAtLeastOnce;

		protected QuaviBex.Content.ReferencedContentManager Content { get; private set; }

		public UIScreen UIScreen { get { return ui; } }

		public QuaviBex.Game2D.GameEnvironment2D GameEnvironment { get { return gameScreen.GameEnvironment; } }

		public UserActionPump SendActionPump { get; private set; }
		public UserActionPump ReceiveActionPump { get; private set; }

		public ViewComponent(Microsoft.Xna.Framework.Game game, Planet model, QuaviBex.Content.ReferencedContentManager content, UserActionPump sendPump, UserActionPump receiveActionPump, InputManager inputManager, AudioManager audioManager)
			: base(game)
		{
			this.Content = content;

			this.model = model;
			this.SendActionPump = sendPump;
			this.ReceiveActionPump = receiveActionPump;
			this.inputManager = inputManager;
			this.audioManager = audioManager;
		}

		public override void Initialize()
		{
			base.Initialize();
			this.InitializeUI();
		}

		private void InitializeUI()
		{
			// The renderer is created before the screen and then pointed back at it, because each
			// needs a reference to the other.
			this.uiRenderer = new UI.Renderer(this.GraphicsDevice, Content);

			this.ui = new UIScreen(this.uiRenderer, Content, inputManager, audioManager);
			this.ui.ToolTipOffset = 20;

			this.uiRenderer.Screen = this.ui;

			this.gameScreen = new GameplayScreen(this.Game, this.model, this.SendActionPump, ReceiveActionPump);
			this.ui.Children.Add(this.gameScreen);
		}

		/// <summary>
		/// Reads its services from the gameplay environment, so InitializeUI must have created
		/// gameScreen before this runs.
		/// </summary>
		private void InitializeDebugComponents()
		{
			var debugPanel = new DebugPanel(this.gameScreen.GameEnvironment.Services.GetService<QuaviBex.Animation.IAnimationService>(),
				this.gameScreen.GameEnvironment.Services.GetService<QuaviBex.Graphics.RenderManager2D>());
			this.UIScreen.Children.Add(debugPanel);
		}

		public override void Update(GameTime gameTime)
		{
			// Pumping first lets actions received since the last frame reach the model and UI in
			// this update.
			ReceiveActionPump.Pump();

			this.ui.Update(gameTime);
			this.hasUpdatedAtLeastOnce = true;
		}

		public override void Draw(GameTime gameTime)
		{
			// If Draw is called before any Update, it runs one Update first so the UI never draws
			// in its initial, unupdated state.
			if (!this.hasUpdatedAtLeastOnce)
				this.Update(gameTime);

			this.ui.Draw(gameTime);
		}

		protected override void Dispose(bool disposing)
		{
			// The fields are set to null after teardown, so a second Dispose skips the destroy and
			// dispose calls.
			if (ui != null)
			{
				this.ui.Destroy();
				this.ui = null;
			}

			if (uiRenderer != null)
			{
				this.uiRenderer.Dispose();
				this.uiRenderer = null;
			}

			base.Dispose(disposing);
		}

		/// <summary>
		/// Delegates to the gameplay screen, so this call is valid only after Initialize.
		/// </summary>
		public IO.Token GetSerializedCameraController()
		{
			return this.gameScreen.GetSerializedCameraController();
		}

		public void DeserializeCameraController(IO.Token token)
		{
			this.gameScreen.DeserializeCameraController(token);
		}
	}
}
