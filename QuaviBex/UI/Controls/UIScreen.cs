/*
 * Acts as the root control of a UI tree: it builds the service environment its descendants are
 * initialized with and owns the focus, tooltip and animation managers. It turns keyboard and mouse
 * events from the input service into calls on the base control's routing methods, subscribing in
 * OnLoad and unsubscribing in OnUnload. Each frame, Update advances and applies animations around
 * OnUpdate and then refreshes tooltips. Draw re-measures when the viewport size no longer matches
 * the actual size, lays out, and renders the whole tree in a single renderer batch.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using QuaviBex.Animation;
using QuaviBex.Audio;
using QuaviBex.Content;
using QuaviBex.Extensions;
using QuaviBex.Game;
using QuaviBex.Graphics;
using QuaviBex.Input;
using QuaviBex.UI.Rendering;
using QuaviBex.Collections;

namespace QuaviBex.UI.Controls {
	public class UIScreen : UIControl {
		/// <summary>
		/// OnMeasure picks the entry closest to the smaller screen side divided by 1080, so there
		/// are only three possible scales.
		/// </summary>
		public static readonly float[] SupportedUIScales = new float[] { 1, 0.9f, 0.8f };
		public float UIScale { get; private set; }
		private FocusManager focusManager;
		private GameEnvironment environment;
		private AnimationManager animationManager;
		/// <summary>
		/// One bit per Keys value, set while that key is down, so a repeated press without a
		/// release can be reported as held; key values must be below 256.
		/// </summary>
		private BitArray heldKeys = new BitArray(256);
		private IInputService inputService;
		private Vector2 lastScreenPosition;

		public TimeSpan GameTime { get; private set; }
		public ToolTipManager ToolTipManager { get; private set; }
		public bool InputEnabled { get; set; }

		/// <summary>
		/// Moves the current focus from the old manager to the new one. Assigning the same instance
		/// does nothing, and null throws.
		/// </summary>
		public FocusManager FocusManager {
			get { return focusManager; }
			set {
				if(focusManager == value) return;
				if(value == null) throw new ArgumentNullException();
				UIControl previousControl = focusManager.FocusedControl;
				focusManager.ClearFocus();
				focusManager = value;
				focusManager.Focus( previousControl );
			}
		}
		public IUIRenderer Renderer { get; private set; }
		/// <summary>
		/// The UIControl currently under the mouse.
		/// </summary>
		public UIControl ControlUnderMouse { get; internal set; }
		public TimeSpan ToolTipDelay { get; set; }
		public float ToolTipOffset { get; set; }
		public IAnimationService AnimationService { get { return animationManager; } }
		public IInputService InputService { get { return this.inputService; } }

		/// <summary>
		/// The services are registered before Initialize, which receives the environment. The audio
		/// manager is optional and is registered only when supplied.
		/// </summary>
		public UIScreen( IUIRenderer renderer, ReferencedContentManager content, IInputService inputService, AudioManager audioManager ) {
			this.inputService = inputService;
			Style = "UIScreen";
			InputEnabled = true;
			Renderer = renderer;
			focusManager = new FocusManager();
			ToolTipManager = new ToolTipManager( this );
			Children.CollectionChanged += OnChildCollectionChanged;
			this.animationManager = new AnimationManager();
			environment = new GameEnvironment();
			environment.Services.AddService<IGraphicsDeviceService>( new GraphicsDeviceService( renderer.GraphicsDevice ) );
			environment.Services.AddService<ReferencedContentManager>( content );
			// The same content object is registered under both types, so a lookup by either type
			// finds it.
			environment.Services.AddService<ContentManager>( content );
			environment.Services.AddService<IAnimationService>( animationManager );
			environment.Services.AddService<IInputService>( inputService );
			if( audioManager != null )
				environment.Services.AddService<AudioManager>( audioManager );
			Initialize( environment );
		}
		private void OnChildCollectionChanged( object sender, NotifyCollectionChangedEventArgs e ) {
			InvalidateMeasure();
		}
		/// <summary>
		/// Animations are advanced before OnUpdate and applied after it, and tooltips update last.
		/// GameTime keeps the total time of the latest update.
		/// </summary>
		public void Update( GameTime gameTime ) {
			animationManager.Update( gameTime );
			OnUpdate( gameTime );
			animationManager.Apply();
			ToolTipManager.Update();
			GameTime = gameTime.TotalGameTime;
		}
		public void Draw( GameTime gameTime ) {
			// we want to make sure, though, that the UI always renders at the resolution it was
			// designed at, so resize the UI whenever the backbuffer is resized
			Viewport vp = Renderer.GraphicsDevice.Viewport;
			// The actual size is truncated to int before comparing it with the viewport, so a
			// fractional difference alone does not trigger a re-measure.
			if( vp.Width != (int)ActualWidth ||
				Renderer.GraphicsDevice.Viewport.Height != (int)ActualHeight ) {
				InvalidateMeasure();
			}
			UpdateLayout();
			RenderContext context = new RenderContext {
				DeltaTime = gameTime.ElapsedGameTime,
				Opacity = 1,
				RenderTransform = RenderTransform.Identity
			};
			Render( context );
		}

		protected override void OnRender( RenderContext context ) {
			// Layout is brought up to date here too, so rendering is correct even when Render is
			// reached without going through Draw.
			UpdateLayout();
			Renderer.BeginBatch();
			Renderer.Render( this, context );
			Renderer.EndBatch();
		}

		protected override Vector2 OnMeasure( Vector2 availableSize ) {
			float width = Width;
			float height = Height;
			// A non-positive or infinite Width or Height means the screen fills the viewport on
			// that axis.
			if( width <= 0 || width == float.PositiveInfinity ) {
				width = Renderer.GraphicsDevice.Viewport.Width;
			}
			if( height <= 0 || height == float.PositiveInfinity ) {
				height = Renderer.GraphicsDevice.Viewport.Height;
			}
			// For a 1280x720 viewport, dim is 720 and the requested scale is about 0.667. That is
			// 0.133 from 0.8 and 0.233 from 0.9, so the scale becomes 0.8. At 1920x1080 it is
			// exactly 1.
			float dim = Math.Min( width, height );
			float requestedScale = dim / 1080;
			UIScale = SupportedUIScales.ArgMin( f => Math.Abs( requestedScale - f ) );
			foreach( UIControl control in Children ) {
				// Children are measured against the full screen size rather than availableSize.
				control.Measure( new Vector2( width, height ) );
			}
			return new Vector2( width, height );
		}
		public void UpdateLayout() {
			// The arrange state is captured before the base call. If arrange was invalid, the last
			// mouse position is replayed so hover tracking follows controls that moved.
			bool wasValid = IsArrangeValid;
			base.UpdateLayout();
			if( !wasValid ) {
				MouseMoved( lastScreenPosition, lastScreenPosition );
			}
		}
		/// <summary>
		/// Brings an UIControl (and its children) to the front of the UI.
		/// </summary>
		/// <param name="control">The control to bring to the front. Must be a child of this screen.</param>
		public void BringToFront( UIControl control ) {
			if( control == null ) throw new ArgumentNullException( "control" );
			int index = Children.IndexOf( control );
			if( index == -1 ) throw new ArgumentException( "control is not a child of this UI screen." );
			// Moves the control to the last index, which the summary treats as the front.
			Children.Move( index, Children.Count - 1 );
		}
		protected override void OnLoad() {
			base.OnLoad();
			// These subscriptions must stay paired with the removals in OnUnload. Otherwise
			// handlers would outlive the screen and keep receiving input.
			IKeyboard keyboard = inputService.GetKeyboard();
			IMouse mouse = inputService.GetMouse();
			mouse.MouseButtonPressed += OnMouseButtonPressed;
			mouse.MouseButtonReleased += OnMouseButtonReleased;
			mouse.MouseMoved += OnMouseMoved;
			mouse.MouseWheelRotated += OnMouseWheelRotated;
			keyboard.KeyPressed += OnKeyPressed;
			keyboard.KeyReleased += OnKeyReleased;
			keyboard.CharacterEntered += OnCharacterEntered;
			Renderer.ControlTemplatesChanged += OnControlTemplatesChanged;
		}

		private void OnCharacterEntered( char character ) {
			CharacteredPressed( character );
		}

		private void OnMouseWheelRotated( float ticks ) {
			MouseWheelRotated( ticks );
		}
		protected override void OnUnload() {
			// unsub
			Renderer.ControlTemplatesChanged -= OnControlTemplatesChanged;
			// we actually unsub from both events here, so if it were possible to
			// add an additional UIScreen, they wouldn't get input.
			IKeyboard keyboard = inputService.GetKeyboard();
			IMouse mouse = inputService.GetMouse();
			mouse.MouseButtonPressed -= OnMouseButtonPressed;
			mouse.MouseButtonReleased -= OnMouseButtonReleased;
			mouse.MouseMoved -= OnMouseMoved;
			mouse.MouseWheelRotated -= OnMouseWheelRotated;
			keyboard.KeyPressed -= OnKeyPressed;
			keyboard.KeyReleased -= OnKeyReleased;
			keyboard.CharacterEntered -= OnCharacterEntered;
			base.OnUnload();
		}

		private void OnControlTemplatesChanged( object sender, EventArgs e ) {
			TemplatesChanged();
		}

		private void OnKeyReleased( Microsoft.Xna.Framework.Input.Keys key ) {
			// Clearing the bit makes the next press of this key report as not held.
			heldKeys.Set( (int)key, false );
			KeyReleased( key );
		}

		private void OnKeyPressed( Microsoft.Xna.Framework.Input.Keys key ) {
			// The bit is read before it is set, so isHeld is true only for a press that arrives
			// with no release since the previous press, such as a key repeat.
			bool isHeld = heldKeys.Get( (int)key );
			heldKeys.Set( (int)key, true );
			KeyPressed( key, isHeld );
		}

		private void OnMouseMoved( float x, float y ) {
			lastScreenPosition = new Vector2( x, y );
			// clear this in case the mouse left during a drag
			ControlUnderMouse = null;
			MouseMoved( lastScreenPosition, lastScreenPosition );
		}

		private void OnMouseButtonReleased( MouseButtons buttons ) {
			MouseButtonReleased( buttons );
		}

		private void OnMouseButtonPressed( MouseButtons buttons, bool isDoubleClick ) {
			MouseButtonPressed( buttons, isDoubleClick );
		}
	}
}
