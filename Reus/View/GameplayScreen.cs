/*
 * Runs the main play view of a planet model. OnLoad registers shared services and builds the
 * camera, the layered planet object with its child collections, the model-to-view managers, the
 * pickers, the performers and the UI panels, then drains the incoming action pump once. Mouse and
 * keyboard input go first to the active ability performer, which decides what a click or move
 * means, and reach the camera controller only when that performer allows it. Gameplay effects
 * leave as actions queued on ActionPump, while commands from the rest of the game arrive on the
 * receive pump and adjust camera, selection, letterbox, grayscale, dialogs and pause. Several of
 * those commands keep integer bit masks, so independent callers can each switch a feature off, and
 * the visible effect changes only when a mask crosses between zero and non-zero.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using Reus.View.Ambassadors;
using Reus.View.Common;
using Reus.View.Components;
using Reus.View.Common.DataLayers;
using Reus.View.Common.Palettes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Reus.Actions;
using Reus.IO;
using Reus.Model;
using Reus.Model.Civilizations;
using Reus.Model.Giants;
using Reus.Model.Giants.Abilities;
using Reus.Settings.Model;
using Reus.Settings.Model.Ambassadors;
using Reus.Settings.View;
using Reus.View.ColorGrading;
using Reus.View.Components;
using Reus.View.Contours;
using Reus.View.Civilizations;
using Reus.View.FX;
using Reus.View.Giants;
using Reus.View.Nature.Animals;
using Reus.View.Nature.Mines;
using Reus.View.Pickers;
using Reus.View.Nature;
using Reus.View.Performers;
using Reus.View.PostProcessors;
using Reus.View.UI;
using Reus.View.UI.Detail;
using Reus.View.UI.Giants;
using Reus.View.UI.GiantList;
using Reus.View.UI.Missions;
using QuaviBex;
using QuaviBex.Animation;
using QuaviBex.Animation.Easing;
using QuaviBex.Animation.Transitions;
using QuaviBex.Audio;
using QuaviBex.Graphics;
using QuaviBex.Input;
using QuaviBex.XNA;
using Reus.View.UI.Global;
using QuaviBex.Game;
using QuaviBex.Game2D;
using QuaviBex.UI;
using QuaviBex.UI.Controls;
using QuaviBex.Font;
using Keys = Microsoft.Xna.Framework.Input.Keys;

#endregion

namespace Reus.View
{
	/// <summary>
	/// This screen handles the main gameplay
	/// </summary>
	internal class GameplayScreen : GameScreen, IAbilitySelectionContext
	{
	    /// <summary>
	    /// Composite of the item, patch and giant pickers built in InitializePicker; it is handed
	    /// to the default performer to resolve what lies under the cursor.
	    /// </summary>
	    private IPicker<object> selectionPicker;
		private GiantRepresentation selectedGiantRepresentation;

		private NotificationPanel notificationPanel;

		private DayNightCycle dayNightCycle;

		/// <summary>
		/// Outgoing pump: the screen and its performers queue gameplay actions such as
		/// DoAbilityAction and DialogBoxEventAction here, while receiveActionPump carries commands
		/// the other way.
		/// </summary>
		public UserActionPump ActionPump { get; private set; }

	    private CursorManager cursorManager;
		private DataLayers dataLayers;

		private GlobalUI globalUI;
		private GiantBar giantBar;
		private GiantList giantList;

		/// <summary>
		/// Receives the patch chosen in OnPatchClicked; it is built on the same highlight manager
		/// the performers use.
		/// </summary>
		private SelectedPatchHelper patchSelectionHelper;
		/// <summary>
		/// Ticked with the real frame time in OnUpdate, not planet time, and offered to UI controls
		/// through the IUITickerProvider service.
		/// </summary>
		private Ticker uiTicker;

		private RenderManager2D renderManager;

		private readonly Planet model;
		/// <summary>
		/// Incoming pump whose sinks are registered in the constructor; OnLoad calls Pump on it as
		/// its very last step, after every view the sinks touch has been created.
		/// </summary>
		private readonly UserActionPump receiveActionPump;
		private PlanetContours planetContour;

		/// <summary>
		/// Giants Collection
		/// </summary>
		private GiantManager giants;
		/// <summary>
		/// Assigning null or the current value does nothing; any other value also becomes the giant
		/// bar's giant. Once a giant is selected, the selection can change but is never cleared.
		/// The setter dereferences giantBar, so it must not be assigned before OnLoad creates the
		/// bar.
		/// </summary>
		public GiantRepresentation SelectedGiantRepresentation
		{
			get { return this.selectedGiantRepresentation; }
			set
			{
				if (this.selectedGiantRepresentation == value) return;
				if (value == null) return;
				this.selectedGiantRepresentation = value;
				this.giantBar.GiantRepresentation = value;
			}
		}

		/// <summary>
		/// Manager for the picking of items and tiles
		/// </summary>
        private ItemPicker itemPicker;

        /// <summary>
        /// Root of the foreground world: terrain layers, ocean, surface, masks, flora and effects
        /// as components, plus the egg, boulder, aurora, animal and mine collections as children.
        /// </summary>
        private GameObject2D planet;
        private GameObject2D backgroundPlanet;
        /// <summary>
        /// Carries the spatial, camera, audio listener and zoom-based audio height components; its
        /// motion is driven by cameraController.
        /// </summary>
        private GameObject2D camera;

	    private CameraController cameraController;

		/// <summary>
		/// Built from the mine, flora and animal managers after they exist, then handed to the
		/// detail window.
		/// </summary>
		private IAssetRepresentationMap<Asset> assetRepresentationMap;

		private IAbilityPerformer activePerformer;
		/// <summary>
		/// A swap calls Exit on the old performer, passing the incoming value, and moves the
		/// hover-patch subscription to the new one. The new performer starts at the last recorded
		/// mouse positions, so it has a cursor location before the next move event. A null value
		/// falls back to defaultPerformer. If the hovered patch differs between the two performers,
		/// the hover-patch handler is called directly.
		/// </summary>
		public IAbilityPerformer ActivePerformer
		{
			get { return this.activePerformer; }
			set
			{
				// Captured before the swap so that a hovered-patch change caused by the swap
				// itself can be detected afterwards.
				var prevHoveredPatch = this.HoverPatch;

				if (this.activePerformer != null)
				{
					this.activePerformer.Exit(value);
					this.activePerformer.HoverPatchChanged -= OnHoverpatchChanged;
				}

				this.activePerformer = value ?? this.defaultPerformer;

				if (this.activePerformer != null)
				{
					this.activePerformer.OnBegin(this.lastScreenLocation, this.lastWorldPosition, this.lastPolePosition);
					this.activePerformer.HoverPatchChanged += OnHoverpatchChanged;
				}

				if (prevHoveredPatch != this.HoverPatch)
					OnHoverpatchChanged(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Reads through to the active performer; it is null before InitializePerformers has run.
		/// </summary>
		public Patch HoverPatch
		{
			get
			{
				if (this.activePerformer == null) return null;
				return this.activePerformer.HoverPatch;
			}
		}

		/// <summary>
		/// Performer for ordinary selection; ability performers return control to it when their
		/// ability is performed or cancelled.
		/// </summary>
		private DefaultPerformer defaultPerformer;

		/// <summary>
		/// ScalePanel holding all gameplay UI; its opacity is animated against the letterbox
		/// weight, and it marks itself invisible whenever the opacity reaches zero.
		/// </summary>
		private UIControl controlContainer;

        private ColorGradingCalculator colorGradingCalculator;

        private Sky sky;

        /// <summary>
        /// Child of planet and also a picking source for the ItemPicker, so eggs can be picked.
        /// </summary>
        private EggCollectionManager eggManager;

        /// <summary>
        /// Grounded ambassador views mirroring model.Ambassadors; also a picking source for the
        /// ItemPicker.
        /// </summary>
        private ModelManager<Ambassador, GroundedAmbassadorRepresentation> ambassadors;

        private ViewItemManager viewItemManager;
	    
        private ProjectileRepresentationManager projectiles;

        /// <summary>
        /// Its Weight property is animated between 0 and 1 by OnEnablePostProcessor.
        /// </summary>
        private GrayscalePostProcessor grayscalePostProcessor;
        /// <summary>
        /// Shared by the highlight component, the patch selection helper, the default performer and
        /// patch ability performers.
        /// </summary>
        private  PatchHighlightManager highlightManager;

	    /// <summary>
	    /// Latest mouse positions in world space, as a 0..1 fraction of a turn around the planet,
	    /// and on screen; they are used to start a newly activated performer in the right place.
	    /// </summary>
	    private Vector2 lastWorldPosition;
	    private Vector2 lastScreenLocation;
	    private float lastPolePosition;

        /// <summary>
        /// Bit mask of action bits that currently block user input; zero means input is allowed,
        /// and every input override returns early while any bit is set.
        /// </summary>
        private int userInteractionDisabled;
        /// <summary>
        /// Bit mask of action bits that block camera control; the camera controller's
        /// AllowUserInteraction is true only while this mask is zero.
        /// </summary>
        private int cameraControlDisabled;

        /// <summary>
        /// Controls if the letter box or something else should be shown
        /// </summary>
	    private int showLetterBox;

        public bool AllowUserInteraction { get; private set; }

	    /// <summary>
	    /// One bit mask per PostProcesser value, each seeded to zero in the constructor so the
	    /// indexer in OnEnablePostProcessor always finds its key.
	    /// </summary>
	    private Dictionary<PostProcesser, int> postProcessorActionBits 
	        = new Dictionary<PostProcesser, int>();

	    private AudioManager audioManager;

	    /// <summary>
	    /// Loaded from content in OnLoad; maps a buff property name to its display text, and the
	    /// raw name is used when no entry exists.
	    /// </summary>
	    private Dictionary<string, string> giantBuffVisualNames;

        private RepresentationDefinitionDatabase ambassadorRepresentationDefinitionDatabase;
        
	    /// <summary>
	    /// Stores the model and both pumps and registers the sinks; every view is built later, in
	    /// OnLoad. The sink handlers dereference fields that OnLoad creates, so dispatching these
	    /// actions before OnLoad would reach null fields.
	    /// </summary>
	    public GameplayScreen(Microsoft.Xna.Framework.Game game, Planet model, UserActionPump actionPump, UserActionPump receiveActionPump)
            : base(game)
        {
	        this.ActionPump = actionPump;
            this.model = model;

            this.receiveActionPump = receiveActionPump;

	        // Seeds a zero mask for every enum value.
	        foreach (PostProcesser postProcesser in Enum.GetValues(typeof (PostProcesser)))
	        {
	            postProcessorActionBits.Add(postProcesser, 0);
	        }

	        // Each sink below routes one incoming action type to its handler in this class.
	        this.receiveActionPump.AddSink<DialogBoxAction>(OnShowDialogBox);
	        this.receiveActionPump.AddSink<SetCameraTargetAction>(OnSetCameraTargetAction);
            this.receiveActionPump.AddSink<EnableCameraControlAction>(OnEnableCameraControl);
	        this.receiveActionPump.AddSink<EnableUserInputAction>(OnEnableUserInput);
	        this.receiveActionPump.AddSink<SelectPatchAction>(OnSelectPatchAction);
	        this.receiveActionPump.AddSink<SelectGiantAction>(OnSelectGiantAction);
            this.receiveActionPump.AddSink<SelectGiantAbility>(OnSelectGiantAbility);
            this.receiveActionPump.AddSink<LetterBoxAction>(OnLetterBoxAction);
            this.receiveActionPump.AddSink<EnablePostProcessAction>(OnEnablePostProcessor);
            this.receiveActionPump.AddSink<CameraShakeAction>(OnCameraShakeAction);
	        this.receiveActionPump.AddSink<EnableDatalayerAction>(OnEnableDatalayer);
	        this.receiveActionPump.AddSink<EnableGlobalUIAction>(OnEnableGlobalUI);
            this.receiveActionPump.AddSink<PauseAction>(OnPause);
	    }

        /// <summary>
        /// Build order matters here. Services go into GameEnvironment.Services before the game
        /// objects are initialized. The egg manager and giant manager must exist before
        /// InitializePicker, the picker before InitializePerformers, and the giant bar before
        /// SelectedGiantRepresentation is assigned.
        /// </summary>
        protected override void OnLoad()
        {
            base.OnLoad();

	        // Starting point for the planet-time deltas in OnUpdate; without it, the first update
	        // would treat the whole elapsed model time as a single step.
	        this.lastPlanetTime = model.GameTime;

	        this.controlContainer = new ScalePanel();
	        // Once the container's opacity reaches zero it also becomes invisible, so a fully
	        // faded UI is hidden rather than merely transparent.
	        this.controlContainer.Properties.Get<float>(UIControl.OpacityPropertyMeta).Changed += (s, e) =>
	        {
	            this.controlContainer.IsVisible = e.CoercedValue > 0;
	        };
			this.Children.Add(this.controlContainer);

            PreloadContent();

            this.cursorManager = new CursorManager(this.Game, this.Content);
            this.uiTicker = new Ticker();

			// These registrations make the model, the animation and ticker wrappers, and input
			// available to objects initialized later with GameEnvironment.
			this.GameEnvironment.Services.AddService(this.model);
			this.GameEnvironment.Services.AddService<IUIAnimationServiceProvider>(new UIAnimationServiceProvider(this.Environment.Services.GetService<IAnimationService>()));
			this.GameEnvironment.Services.AddService<IUITickerProvider>(new UITickerProvider(this.uiTicker));
            this.GameEnvironment.Services.AddService<IInputService>(Screen.InputService);
            
	        this.audioManager = this.Environment.Services.GetService<AudioManager>();
			this.GameEnvironment.Services.AddService(this.projectiles = new ProjectileRepresentationManager(audioManager));
			
			this.camera = new GameObject2D();
			this.camera.Components.AddComponent(new Spatial2D());
			this.camera.Components.AddComponent(new CameraComponent(){ LocalExtends = new Vector2(1000, 1000)});
			this.camera.Components.AddComponent(new AudioListenerComponent());
			this.camera.Components.AddComponent(new CameraZoomBasedAudioHeight());

			// Render order for the 2D scene comes from SortCyclic: layer first, then depth, then
			// angular position around the ring.
			GameEnvironment.RenderManager.RenderableSorter = SortCyclic;

            // Surface contour shared by the terrain layers, the camera controller, the patch
            // picker and the highlights; it is validated on every update.
            this.planetContour = new PlanetContours(model.Surface, this.Content);

			this.cameraController =
				new CameraController(this.model, Content, this.camera, planetContour.Contour);
			this.GameEnvironment.Services.AddService<ICameraController>(cameraController);

            var additiveMaskService = new AdditiveMaskService(this.GraphicsDevice, this.Content);
            this.GameEnvironment.Services.AddService<IAdditiveMaskService>(additiveMaskService);

			// The shadow components sit on their own object; the manager is exposed as
			// IShadowService and the background shadow under its own type.
			var shadowObject = new GameObject();
		    var shadowManager = new ShadowManager();
		    var bgShadow = new BackgroundShadowComponent();
			shadowObject.Components.AddComponent(shadowManager);
			shadowObject.Components.AddComponent(bgShadow);
	        shadowObject.Initialize(this.GameEnvironment);

			this.GameEnvironment.Services.AddService<IShadowService>(shadowManager);
			this.GameEnvironment.Services.AddService(bgShadow);


			this.GameEnvironment.Services.AddService(this.planetContour);

            // Each manager below builds views for one model collection and is initialized against
            // the same environment.
            this.giants = new GiantManager(model.Giants, this.GameEnvironment);
            this.giants.Initialize(this.GameEnvironment);

			var civManager = new ModelManager<Nomads, NomadRepresentation>(model.Nomads);
            civManager.Initialize(this.GameEnvironment);

            this.ambassadors = new ModelManager<Ambassador, GroundedAmbassadorRepresentation>(model.Ambassadors);
            this.ambassadors.Initialize(this.GameEnvironment);


            this.viewItemManager = new ViewItemManager(model.ViewItems);
            this.viewItemManager.Initialize(this.GameEnvironment);


            this.highlightManager = new PatchHighlightManager(model,Environment.Services.GetService<IAnimationService>());

            this.planet = new GameObject2D();
			this.planet.Components.AddComponent(new AudioDepthParameterComponent());
            this.planet.Components.AddComponent(sky = new Sky(model));
            this.planet.Components.AddComponent(new BedRockLayer(planetContour));
            this.planet.Components.AddComponent(new TopSoilLayer(planetContour));
            this.planet.Components.AddComponent(new HumusLayer(planetContour));
            this.planet.Components.AddComponent(new Ocean(model.Surface, this.planetContour));
			this.planet.Components.AddComponent(new Reus.View.Components.Surface(QuaviBex.Singleton<SurfacePatchPalette>.Instance, model.Surface, this.planetContour));
			this.planet.Components.AddComponent(additiveMaskService.BackdropMasks);
		    this.planet.Components.AddComponent(additiveMaskService.BackgroundMasks);
            Flora flora;
			this.planet.Components.AddComponent(flora = new Flora(model));
            this.planet.Components.AddComponent(new EnvironmentSound());
	        this.planet.Components.AddComponent(this.highlightComponent = new HighlightComponent(this.highlightManager, this.planetContour));

            // Background blur is left out entirely when the render settings disable
            // post-processing.
            if (!Settings<RenderSettings>.Global.DisablePostProcessing)
                this.planet.Components.AddComponent(new BackgroundBlur(sky));

            this.planet.Components.AddComponent(new CoreComponent());
			this.planet.Components.AddComponent(new WeatherController());


            this.backgroundPlanet = new GameObject2D();

            this.planet.Components.AddComponent(new BackDropSurface(this.model.Surface, this.planetContour, this.cameraController));
            this.planet.Components.AddComponent(new BackgroundSurface(this.model.Surface, this.planetContour, this.cameraController));

			this.planet.SetValue(CurvedSoilLayer.AntialiasingPropertyMeta, true);

			this.planet.Children.Add(eggManager = new EggCollectionManager());
            this.planet.Children.Add(new BoulderCollectionRepresentation());
		    this.planet.Children.Add(new AuroraCollectionRepresentation());
            AnimalsRepresentation animalRepresentation;
            this.planet.Children.Add(animalRepresentation = new AnimalsRepresentation());

            MineRepresentationManager minesRepresentation;
            this.planet.Children.Add(minesRepresentation = new MineRepresentationManager(this.model));

			// Camera, planet and background object are initialized only after all their components
			// and children are attached.
			this.camera.Initialize(this.GameEnvironment);

			this.planet.Initialize(this.GameEnvironment);
            this.backgroundPlanet.Initialize(this.GameEnvironment);

            new CivilizationManager(this.model, this.GameEnvironment);

            // Data layers receive this screen as one of their arguments; EnableDatalayerAction
            // toggles them and the Control key cycles them.
            this.dataLayers = new DataLayers(
                this.GameEnvironment, model, this, false);

            InitializePicker();
            InitializePerformers();

            InitializeActionBar();

            InitializeNotificationPanel();

            giantList = new GiantList(model);
            giantList.Selected += OnGiantSelected;
            controlContainer.Children.Add(giantList);
            
            // Needs the mine, flora and animal managers, so it is built after the planet's
            // children exist.
            this.assetRepresentationMap = new AssetRepresentationMap(minesRepresentation, flora, animalRepresentation);

	        // Mission UI and giant bar share one stack anchored at the bottom center.
	        var giantContainer = new StackPanel();
	        giantContainer.VerticalAlignment = VerticalAlignment.Bottom;
	        giantContainer.HorizontalAlignment = HorizontalAlignment.Center;

	        missionUI = new MissionUI(this.model, this.ActionPump, this.receiveActionPump);
	        giantContainer.VisualChildren.Add(missionUI);

	        giantBar = new GiantBar(receiveActionPump, this.cameraController);
	        giantContainer.VisualChildren.Add(giantBar);
            this.controlContainer.Children.Add(giantContainer);

            // Its Model is set to the clicked patch in OnPatchClicked.
            detailWindow = new DetailWindow(assetRepresentationMap, ActionPump);
            this.controlContainer.Children.Add(detailWindow);

			this.globalUI = new GlobalUI(model, receiveActionPump);
			this.controlContainer.Children.Add(globalUI);

			var notifictionBox = new NotificationBox(receiveActionPump);
			this.controlContainer.Children.Add(notifictionBox);

            this.patchSelectionHelper = new SelectedPatchHelper(this.highlightManager, this.GameEnvironment);

            this.ambassadorRepresentationDefinitionDatabase =
                this.Content.Load<RepresentationDefinitionDatabase>("Settings/View/Ambassadors");

            this.giantBuffVisualNames = Content.Load<Dictionary<string, string>>("Settings/View/GiantBuffVisualNames");

	        PostProcessors.Add(grayscalePostProcessor = new GrayscalePostProcessor(Content));

	        renderManager = GameEnvironment.Services.GetService<RenderManager2D>();

            // Keeps highlight visibility in step with this screen's enabled state, which modal
            // dialogs and input locks switch.
            Properties.Get<bool>(IsEnabledPropertyMeta).Changed += OnEnabledChanged;

            // With no giants in the model yet, the first giant is selected on the first change to
            // the giant collection instead.
            if (giants.Any())
            {
                SelectedGiantRepresentation = giants.First();
            }
            else
            {
                model.Giants.CollectionChanged += OnGiantCollectionChanged;
            }

            this.colorGradingCalculator = new ColorGradingCalculator(this.GraphicsDevice,
                this.cameraController, model, this.Content);

	        // Assigned once here and then reassigned on every render after CreateTexture.
	        this.ColorGradingManager.ColorGradingTexture = this.colorGradingCalculator.ColorGradingTexture;
	        // Dispatches whatever is waiting on the receive pump, now that every field the sinks
	        // use has been created.
	        this.receiveActionPump.Pump();
        }
        
        /// <summary>
        /// One-shot handler: it selects the first giant on the first collection change, then
        /// unsubscribes itself.
        /// </summary>
        private void OnGiantCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            SelectedGiantRepresentation = giants.First();
            model.Giants.CollectionChanged -= OnGiantCollectionChanged;
        }

	    /// <summary>
	    /// A double click centers the camera on the giant's patch even when that giant is already
	    /// selected. A click on a different giant first drops any armed ability performer, so an
	    /// ability chosen for one giant does not carry over to another.
	    /// </summary>
	    private void OnGiantSelected(object sender, GiantSelectedEventArgs e)
	    {
	        if (e.DoubleClicked)
	        {
	            this.cameraController.SetTarget(e.Giant.Patch, SetCameraTargetZoom.GameZoomDefaultIn, false, null, null, true);
	        }

            if (selectedGiantRepresentation.Model == e.Giant) return;

            if (this.ActivePerformer != this.defaultPerformer)
            {
                ResetPerformerToDefault();
            }

            var representation = giants[e.Giant];
            SelectedGiantRepresentation = representation;

	        // The ambassador tooltip depends on the selected giant, so it is rebuilt after the
	        // switch.
	        UpdateHoverTooltip();
	    }

	    /// <summary>
	    /// Switches the selection without resetting the active performer or moving the camera,
	    /// unlike a click in the giant list.
	    /// </summary>
	    private void OnSelectGiantAction(SelectGiantAction action)
	    {
	        var representation = this.giants[action.Giant];

            SelectedGiantRepresentation = representation;
	    }

        private void PreloadContent()
        {
            //  load villager animations
            new GuyAnimationManager(GameEnvironment, Content.Load<TextureAtlas>("Textures/Villagers/Villagers"));
        }

        /// <summary>
        /// Data layers are unloaded only if OnLoad got far enough to create them; the cursor
        /// manager is disposed and its field cleared.
        /// </summary>
        protected override void OnUnload()
        {
            base.OnUnload();
            if (this.dataLayers != null)
            {
                this.dataLayers.Unload();
            }

            this.cursorManager.Dispose();
            this.cursorManager = null;
        }

        private void InitializeNotificationPanel()
        {
            this.notificationPanel = new NotificationPanel(this.cameraController, this.receiveActionPump);

            this.controlContainer.Children.Add(this.notificationPanel);
        }

        private void InitializeActionBar()
        {
        }

        /// <summary>
        /// Looks up the ability by key in the giant's ability table and builds a performer for it;
        /// the assignment exits whatever performer was active.
        /// </summary>
        private void OnSelectGiantAbility(SelectGiantAbility action)
        {
            this.ActivePerformer = CreateAbilityPerformer(
                this.giants[action.Giant],
                action.Giant.Abilities[action.Ability]);
        }

        /// <summary>
        /// The checks run in order: an item ability gets a performer that picks items, and a patch
        /// ability gets one that targets patches. A passive ability is queued at once as an action
        /// and the default performer is returned, so nothing stays armed; any other kind throws.
        /// For the two armed kinds, the cursor and giant bar show the ability. Completion and
        /// cancellation both reset to the default performer, and completion also plays the ability
        /// sound.
        /// </summary>
        private IAbilityPerformer CreateAbilityPerformer(GiantRepresentation giant, Reus.Model.Giants.GiantAbility ability)
        {
            ActiveAbilityPerformer performer;

            if (ability.Description.IsItemAbility)
            {
                performer = new ItemAbilityPerformer(this.ActionPump, giant, ability, this.itemPicker);
            }
            else
            if (ability.Description.IsPatchAbility)
            {
                performer = new PatchAbilityPerformer(this.ActionPump, 
                    this.receiveActionPump, this.model, giant,
                    ability, highlightManager);
            }
            else
            if (ability.Description.IsPassive)
            {
                ActionPump.Queue(new DoPassiveAbilityAction(giant.Model, ability.Description));
                return this.defaultPerformer;
            }
			else throw new NotSupportedException("An ability of type " + ability.Description.AbilityFactory.GetType() + " is not supported.");

            this.cursorManager.ActiveAbility = ability.Ability;
            this.giantBar.HighlightAbilityUse(ability);
            
            performer.AbilityPerformed += (s, _) =>
                {
                    ResetPerformerToDefault();
                    audioManager.PlayEventFireAndForget("GNT_Sounds", "UI/Use_Ability", 1f);
                };
            performer.AbilityCancelled += (s, _) =>
                {
                    ResetPerformerToDefault();
                };
            performer.HoverItemChanged += OnHoverItemChanged;

            this.OnOnAbilitySelectionChanged();

            return performer;
        }

        /// <summary>
        /// Undoes everything CreateAbilityPerformer set up: the performer, the cursor's ability and
        /// the giant bar highlight, then notifies selection listeners.
        /// </summary>
        private void ResetPerformerToDefault()
        {
            this.ActivePerformer = this.defaultPerformer;
            this.cursorManager.ActiveAbility = default(Ability);
            this.giantBar.HighlightAbilityUse(null);
            this.OnOnAbilitySelectionChanged();
        }

        /// <summary>
        /// The default performer reads the selected giant through a delegate, so it sees the
        /// current selection rather than the one present at creation. A null PatchClicked argument
        /// reaches OnPatchClicked as a null patch, which clears the selection and the detail
        /// window.
        /// </summary>
        private void InitializePerformers()
        {
            this.defaultPerformer = new DefaultPerformer(Screen, 
                selectionPicker, 
                this.ActionPump, 
                () => this.SelectedGiantRepresentation, this.highlightManager);

            this.defaultPerformer.GiantClicked += OnGiantClicked;
            this.defaultPerformer.AmbassadorClicked += OnAmbassadorClicked;
            this.defaultPerformer.HoverItemChanged += OnHoverItemChanged;
            this.defaultPerformer.PatchClicked += (s, e) => OnPatchClicked(e == null ? null : e.Selection);

            // Assigning through the property subscribes the hover-patch handler and starts the
            // performer at the stored mouse positions.
            this.ActivePerformer = defaultPerformer;
        }

        /// <summary>
        /// Shared by the default performer and the ability performers; the hovered item drives both
        /// the cursor and the tooltip.
        /// </summary>
        private void OnHoverItemChanged(object sender, SelectionEventArgs<IItemRepresentation<IItem>> e)
        {
            this.cursorManager.HoveredItem = e.Selection;
            UpdateHoverTooltip();
        }

        /// <summary>
        /// Only a hovered ambassador gets a tooltip and a giant bar preview; any other item, or
        /// none, clears both.
        /// </summary>
        private void UpdateHoverTooltip()
        {
			var movableObject = this.cursorManager.HoveredItem as IItemRepresentation<Ambassador>;
			if (movableObject != null)
			{
                this.ToolTip = BuildAmbassadorTooltip(movableObject.Model);
				this.giantBar.HighlightAmbassadorChanges(movableObject.Model);
			}
			else
			{
			    this.ToolTip = null;
				this.giantBar.HighlightAmbassadorChanges(null);
			}
        }

        /// <summary>
        /// Queues a pickup by the selected giant: it takes the PickupAmbassador ability, builds the
        /// item state from the ambassador model, and targets the center index of the ambassador's
        /// patch. The cast throws if that ability's factory does not implement IItemAbility, and a
        /// selected giant must exist.
        /// </summary>
        private void OnAmbassadorClicked(object sender, SelectionEventArgs<GroundedAmbassadorRepresentation> e)
        {
            var ambassadorRepresentation = e.Selection;
            var ability = this.SelectedGiant.Abilities[Ability.PickupAmbassador].Description;
            var action = new DoAbilityAction(this.SelectedGiant, ability, ((IItemAbility<IItem>)ability.AbilityFactory).CreateState(this.SelectedGiant, ambassadorRepresentation.Model), ambassadorRepresentation.Patch.RelativeCenterIndex);
            this.ActionPump.Queue(action);
        }

        /// <summary>
        /// A null selection leaves the current giant selected, because the setter ignores null, and
        /// plays no sound.
        /// </summary>
        private void OnGiantClicked(object sender, SelectionEventArgs<GiantRepresentation> e)
        {
            this.SelectedGiantRepresentation = e.Selection;

			if( e.Selection != null)
				 this.audioManager.PlayEventFireAndForget("GNT_Sounds", "UI/Select_Giant", 1);
        }

        /// <summary>
        /// The item picker is also kept in its own field, because item ability performers receive
        /// it directly.
        /// </summary>
        private void InitializePicker()
        {
            this.selectionPicker =
                new CompositePicker<object>(
					this.itemPicker = new ItemPicker(eggManager, ambassadors),
					new PatchPicker(planetContour, this.model.Surface),
					new GiantPicker(giants)
                );
        }

	    /// <summary>
	    /// Lower layers come first; within a layer, larger Z comes first; after that, the sign of
	    /// the 2D cross product of the two positions orders them by rotation around the origin. For
	    /// x=(1,0) and y=(0,1), the value is -0*0 + 1*1 = 1, which is positive, so x sorts before
	    /// y. Points on the same ray from the origin compare equal.
	    /// </summary>
	    private int SortCyclic(IRenderable2D x, IRenderable2D y)
        {
            // level sorting
            if (x.Layer < y.Layer) return -1;
            if (x.Layer > y.Layer) return 1;

            var xPos = x.Position;
			var yPos = y.Position;
			if(xPos.Z > yPos.Z) return -1;
			if(yPos.Z > xPos.Z) return 1;

            // sorting along ring
			var cross = Vector2.Dot(new Vector2(-xPos.Y, xPos.X), new Vector2(yPos.X, yPos.Y));
            if (cross > 0.0f)
            {
                return -1;
            }
            if (cross < 0.0f)
            {
                return 1;
            }

            return 0;
        }

        /// <summary>
        /// Two clocks are used. World objects and projectiles advance by the model's own clock, UI
        /// ticks and color grading use the frame clock, and the camera controller receives both. A
        /// model clock that does not advance gives the world a zero step.
        /// </summary>
        protected override void OnUpdate(GameTime gameTime)
        {
            base.OnUpdate(gameTime);

		    // Elapsed time is the change in model time since the last update; for example, model
		    // times of 10.0 s and then 10.5 s give a 0.5 s step.
		    var planetDeltaTime = new GameTime(model.GameTime, model.GameTime - lastPlanetTime);
            lastPlanetTime = model.GameTime;


            this.projectiles.Update(planetDeltaTime);

			GameEnvironment.Update(planetDeltaTime);

            this.uiTicker.TickAll(gameTime);

            // Validated after the world update and before the camera update, whose controller was
            // built with this contour.
            this.planetContour.ValidateContour();

			this.cameraController.Update(gameTime.ElapsedGameTime, planetDeltaTime.ElapsedGameTime);

            this.colorGradingCalculator.Update(gameTime);

            // Re-projects the pointer every frame, so the performer sees a changing world point
            // under a still cursor while the camera moves; lastScreenLocation is refreshed only in
            // OnMouseMoved.
            if (userInteractionDisabled == 0)
            {
                Vector2 worldPosition;
                float sphericalPosition;

                GetMousePositions(out worldPosition, out sphericalPosition);

                lastWorldPosition = worldPosition;
                lastPolePosition = sphericalPosition;

	            this.ActivePerformer.OnMouseMove(this.lastScreenLocation, worldPosition, sphericalPosition);
                ActivePerformer.Update();
                cursorManager.State = this.ActivePerformer.CursorState;
            }
            else
            {
                // While input is locked, the cursor is forced to its default look.
                cursorManager.State = CursorManager.CursorState.Default;
            }
        }


	    protected override void OnRender(RenderContext context)
	    {
            // need to close SpriteBatch that uiContext has opened
            Screen.Renderer.SpriteBatch.End();

            // The grading texture is regenerated and the parallax values are copied from the
            // camera before the batch is reopened, so the base render draws with this frame's
            // values.
            colorGradingCalculator.CreateTexture();
            ColorGradingManager.ColorGradingTexture = colorGradingCalculator.ColorGradingTexture;
            
            renderManager.SpriteBatch.ParallaxParameters = cameraController.ParallaxParameters;
            renderManager.SpriteBatch.ParallaxSettings = cameraController.ParallaxSettings;
            Screen.Renderer.SpriteBatch.Begin();

            base.OnRender(context);
	    }

	    /// <summary>
	    /// Normalizes the pointer to 0..1 of this screen's size, or to zero if either size is zero,
	    /// then converts it to world space. The world point's angle becomes a fraction of a full
	    /// turn. For world (0,-1), Atan2 gives -pi/2, divided by 2pi that is -0.25, adding 1 gives
	    /// 0.75, and modulo 1 it stays 0.75; for (1,0) the result is 0.
	    /// </summary>
	    private void GetMousePositions(out Vector2 worldPosition, out float sphericalPosition)
	    {
            var mouseState = this.Screen.InputService.GetMouse().GetState();
            var normalizedMouse = Math.Abs(this.ActualWidth - 0) < 0.0001f || Math.Abs(this.ActualHeight - 0) < 0.0001f ? Vector2.Zero : new Vector2(mouseState.X / this.ActualWidth, mouseState.Y / this.ActualHeight);
            worldPosition = GameEnvironment.RenderManager.Camera.ConvertToWorld(normalizedMouse);
            sphericalPosition = ((float)Math.Atan2(worldPosition.Y, worldPosition.X) / MathHelper.TwoPi + 1.0f) % 1.0f;
	    }

        /// <summary>
        /// Once input is allowed, every button press is reported as handled, including buttons
        /// other than left and right.
        /// </summary>
        protected override bool OnMousePressed(MouseButtons button, bool isDoubleClick)
        {
            if (this.userInteractionDisabled != 0) return false;

            Vector2 worldPosition;
            float sphericalPosition;

            GetMousePositions(out worldPosition, out sphericalPosition);

            if (button == MouseButtons.Left)
            {
                OnLeftMouseDown(worldPosition, sphericalPosition, isDoubleClick);
            }

            if (button == MouseButtons.Right)
            {
                OnRightMouseDown(worldPosition, sphericalPosition, isDoubleClick);
            }
            
            return true;
        }

        /// <summary>
        /// Any button other than the left one is routed to the right-button handler.
        /// </summary>
        protected override void OnMouseReleased(MouseButtons button)
        {
            if (this.userInteractionDisabled != 0) return;
            
            Vector2 worldPosition;
            float sphericalPosition;

            GetMousePositions(out worldPosition, out sphericalPosition);
            
            if (button == MouseButtons.Left)
            {
                OnLeftMouseUp(worldPosition, sphericalPosition);
            }
            else
            {
                OnRightMouseUp(worldPosition, sphericalPosition);
            }
        }

        private void OnRightMouseDown(Vector2 worldPosition, float sphericalPosition, bool isDoubleClick)
        {
            if (this.userInteractionDisabled != 0) return;

			this.ActivePerformer.OnRightMouseDown(worldPosition, sphericalPosition);
        }
        private void OnRightMouseUp(Vector2 worldPosition, float sphericalPosition)
        {
            if (this.userInteractionDisabled != 0) return;

            this.ActivePerformer.OnRightMouseUp(worldPosition, sphericalPosition);
        }

        private void OnLeftMouseDown(Vector2 worldPosition, float sphericalPosition, bool isDoubleClick)
        {
            if (this.userInteractionDisabled != 0) return;

            // The performer sees the press first; AllowCameraControll is read afterwards, so if
            // the click ended an ability, the check applies to the performer that replaced it.
            this.ActivePerformer.OnLeftMouseDown(worldPosition, sphericalPosition, isDoubleClick);

            if (this.ActivePerformer.AllowCameraControll)
            {
                this.cameraController.OnLeftMouseDown(isDoubleClick);
            }
        }

        private void OnLeftMouseUp(Vector2 worldPosition, float sphericalPosition)
        {
            if (this.userInteractionDisabled != 0) return;

            this.ActivePerformer.OnLeftMouseUp(worldPosition, sphericalPosition);

            if (this.ActivePerformer.AllowCameraControll)
            {
                this.cameraController.OnLeftMouseUp();
            }
        }

        /// <summary>
        /// The camera gets the pointer as 0..1 of the screen's size, and only while the performer
        /// allows camera control and the screen is enabled; the stored positions are kept for
        /// handing to the next performer.
        /// </summary>
        protected override void OnMouseMoved(Vector2 screenLocation, Vector2 localLocation)
        {
            if (this.userInteractionDisabled != 0) return;

            Vector2 worldPosition;
            float sphericalPosition;

            GetMousePositions(out worldPosition, out sphericalPosition);

            this.lastScreenLocation = screenLocation;
            this.lastWorldPosition = worldPosition;
            this.lastPolePosition = sphericalPosition;

            this.ActivePerformer.OnMouseMove(screenLocation, worldPosition, sphericalPosition);

            if (this.ActivePerformer.AllowCameraControll && this.ActualIsEnabled)
            {
                this.cameraController.OnMouseMoved(new Vector2(
                    localLocation.X / this.ActualWidth,
                    localLocation.Y / this.ActualHeight));
            }
        }

        /// <summary>
        /// Priority order: the active performer, then the camera controller, then Control cycling
        /// the data layers when EnableUserInput is set, then the base class. Repeated key events
        /// skip the first three and go straight to the base class.
        /// </summary>
        protected override bool OnKeyPressed(Keys key, bool repetition)
        {
			if(userInteractionDisabled != 0)
				return false;

			if(!repetition && this.activePerformer.OnKeyPressed(key))
                return true;

            if (!repetition && this.cameraController.OnKeyPressed(key))
                return true;

            if (this.EnableUserInput)
            {
                if (!repetition)
                {
                    if (key == Keys.LeftControl || key == Keys.RightControl)
                    {
                        dataLayers.Cycle();
                        return true;
                    }
                }
            }

            return base.OnKeyPressed(key, repetition);
        }

        /// <summary>
        /// Unlike presses, releases are passed to both the performer and the camera controller.
        /// </summary>
        protected override void OnKeyReleased(Keys key)
        {
            if (this.userInteractionDisabled != 0) return;

            this.ActivePerformer.OnKeyReleased(key);

            this.cameraController.OnKeyReleased(key);
        }

        /// <summary>
        /// Reports the wheel as handled only when it was passed to the camera.
        /// </summary>
        protected override bool OnMouseWheelRotated(float ticks)
        {
            if (this.userInteractionDisabled != 0) return false;

            if (this.ActivePerformer.AllowCameraControll && this.ActualIsEnabled)
            {
                this.cameraController.OnMouseWheelRotated(ticks);
                return true;
            }

            return false;
        }

        private SimpleTextMessageBox msgBox;
        private MissionUI missionUI;
        private DetailWindow detailWindow;

        private bool isPaused;

        /// <summary>
        /// Wraps the environment's animation service so UI controls can reach it through the
        /// service registered in OnLoad.
        /// </summary>
        public class UIAnimationServiceProvider : IUIAnimationServiceProvider
        {
            public UIAnimationServiceProvider(IAnimationService animationService)
            {
                AnimationService = animationService;
            }

            public IAnimationService AnimationService
            {
                get;
                private set;
            }
        }

        /// <summary>
        /// Wraps the screen's UI ticker so controls can reach it through the service registered in
        /// OnLoad.
        /// </summary>
        public class UITickerProvider : IUITickerProvider
        {
            public UITickerProvider(Ticker ticker)
            {
                Ticker = ticker;
            }

            public Ticker Ticker
            {
                get;
                private set;
            }
        }

        /// <summary>
        /// Adds a message box to the screen and reports Shown at once and Clicked later on the
        /// outgoing pump. A modal box disables this screen and camera input and fades in grayscale
        /// under its own DialogBox bit. On click these are restored only as far as the input and
        /// camera masks allow, so a dialog closing during an input lock leaves input locked.
        /// </summary>
        private void OnShowDialogBox(DialogBoxAction dlg)
        {
            this.msgBox = new SimpleTextMessageBox(dlg.Text, dlg.Image, dlg.ImagePosition)
            {
                IsModal = dlg.IsModal,
                MessageBoxButtons = dlg.Buttons
            };
            this.Screen.Children.Add(this.msgBox);

            if (dlg.IsModal)
            {
                this.IsEnabled = false;
                this.cameraController.AllowUserInteraction = false;
                this.OnEnablePostProcessor(new EnablePostProcessAction(PostProcesser.Grayscale, true, null, GameplayActionBit.DialogBox));
            }

            this.ActionPump.Queue(
                new DialogBoxEventAction(
                    dlg,
                    DialogBoxEventAction.EventType.Shown));

            // The handler closes this local box rather than reading msgBox at click time.
            var box = this.msgBox;
            this.msgBox.Clicked += (s, e) =>
            {
                // The caller's result callback runs before the screen is re-enabled and the box is
                // closed.
                dlg.Result.OnResult(e.Result);

                if (dlg.IsModal)
                {
                    this.IsEnabled = this.userInteractionDisabled == 0;
                    this.cameraController.AllowUserInteraction = this.userInteractionDisabled == 0 && this.cameraControlDisabled == 0;
                    this.OnEnablePostProcessor(new EnablePostProcessAction(PostProcesser.Grayscale, false, null, GameplayActionBit.DialogBox));
                }

                box.HideAndClose();

                this.ActionPump.Queue(
                    new DialogBoxEventAction(
                        dlg,
                        DialogBoxEventAction.EventType.Clicked));

                // Only one dialog is tracked; a second DialogBoxAction before the first is clicked
                // overwrites msgBox, so the reference is cleared only if it still points to this
                // dialog.
                if (this.msgBox == box) this.msgBox = null;
            };
        }

        /// <summary>
        /// Reports the outcome to the action's result through a handler that removes itself on the
        /// first TargetReached event after this call.
        /// </summary>
        private void OnSetCameraTargetAction(SetCameraTargetAction action)
        {
            this.cameraController.SetTarget(
                action.Target,
                action.ZoomLevel,
                action.AllowZoomOut,
                action.Duration,
                action.EasingFunction,
                action.FromUI);

            // Declared as null first so the lambda can refer to itself when it unsubscribes.
            EventHandler<CameraControllerReachedTarget> finished = null;

            finished = (s, e) =>
                {
                    action.Result.OnResult(e.Result);

                    this.cameraController.TargetReached -= finished;
                };

            this.cameraController.TargetReached += finished;
        }

        private void OnEnableDatalayer(EnableDatalayerAction action)
        {
            this.dataLayers.Toggle(action.Enable);
        }

        /// <summary>
        /// Hiding the global UI also disables it.
        /// </summary>
        private void OnEnableGlobalUI(EnableGlobalUIAction obj)
        {
            this.globalUI.IsVisible = obj.Enable;
            this.globalUI.IsEnabled = obj.Enable;
        }

        /// <summary>
        /// Letterbox requests are tracked per action bit, and animation runs only when the mask
        /// goes from empty to non-empty or back. Showing fades the UI container out and the
        /// letterbox weight in; hiding does the reverse, over 0.1 s by default. Example: bit 1
        /// shows (mask 0 to 1, animates), bit 2 shows (1 to 3, no change), then bit 1 hides (3 to
        /// 2, still shown).
        /// </summary>
        private void OnLetterBoxAction(LetterBoxAction obj)
        {
            var oldValue = this.showLetterBox;

            if (obj.Show)
            {
                showLetterBox |= (int)obj.ActionBit;
            }
            else
            {
                showLetterBox &= ~(int)obj.ActionBit;
            }

            if ((oldValue == 0) == (showLetterBox == 0)) return;

            var animService = this.Environment.Services.GetService<IAnimationService>();

            var opacity = (obj.Show ? 1.0f : 0.0f);
            
            var duration = (float)(obj.Duration ?? TimeSpan.FromSeconds(0.1)).TotalSeconds;

            // A zero duration applies both values instantly and stops any fade already running on
            // the container's opacity.
            if (duration == 0)
            {
                animService.StopAnimation(this.controlContainer.Properties.Get<float>(UIControl.OpacityPropertyMeta));
                this.controlContainer.Opacity = 1 - opacity;
                LetterBoxWeight.AnimationValue = opacity;
            }
            else
            {
                animService.StartAnimation(
                        new SingleTargetAnimation(opacity, duration, new QuadraticEase()),
                        LetterBoxWeight,
                        new SnapshotAndReplace()).UpdateAndApply();

                animService.StartAnimation(
                        new SingleTargetAnimation(1 - opacity, duration, new QuadraticEase()),
                        this.controlContainer.Properties.Get<float>(UIControl.OpacityPropertyMeta),
                        new SnapshotAndReplace());
            }
        }

        private void OnCameraShakeAction(CameraShakeAction obj)
        {
            this.cameraController.CreateCameraShakeEvent(obj.Position, obj.FadeInTime, obj.Duration, obj.FadeOutTime, obj.Intensity);
        }

        /// <summary>
        /// A disable sets the action's bit and an enable clears only that bit, so camera control
        /// returns only after every caller that disabled it has enabled it again.
        /// </summary>
        private void OnEnableCameraControl(EnableCameraControlAction action)
        {
            if (!action.Enable)
            {
                this.cameraControlDisabled = this.cameraControlDisabled | (int)action.ActionBit;
            }
            else
            {
                this.cameraControlDisabled = this.cameraControlDisabled & ~(int)action.ActionBit;
            }

            this.cameraController.AllowUserInteraction = this.cameraControlDisabled == 0;
        }

        /// <summary>
        /// A disable sets the action's bit and an enable clears only that bit; with two different
        /// bits set, input stays off until both are cleared. An open message box is enabled and
        /// disabled along with the screen.
        /// </summary>
        private void OnEnableUserInput(EnableUserInputAction action)
        {
            if (!action.Enable)
            {
                this.userInteractionDisabled |= (int)action.ActionBit;
            }
            else
            {
                this.userInteractionDisabled &= ~(int)action.ActionBit;
            }

            // This screen's IsEnabled follows only the input mask. The camera flag set below also
            // respects the camera-lock mask from OnEnableCameraControl.
            this.IsEnabled = this.userInteractionDisabled == 0;

            if (this.msgBox != null)
            {
                this.msgBox.IsEnabled = this.IsEnabled;
            }

            this.cameraController.AllowUserInteraction = this.IsEnabled && this.cameraControlDisabled == 0;
        }

        /// <summary>
        /// Patch highlights are hidden while the screen is disabled, for example under a modal
        /// dialog or an input lock.
        /// </summary>
        private void OnEnabledChanged(object sender, GamePropertyEventArgs<bool> gamePropertyEventArgs)
        {
            highlightComponent.Visible = gamePropertyEventArgs.NewValue;
        }

        /// <summary>
        /// Keeps one bit mask per post processor and animates only when that mask crosses zero. For
        /// grayscale, a TransitionTime of exactly zero snaps the weight to 1 or 0. A null
        /// TransitionTime fades in over 0.2 s and out over 0.1 s, and any other value is the
        /// duration in seconds. A post processor other than grayscale throws after its mask has
        /// been stored.
        /// </summary>
        private void OnEnablePostProcessor(EnablePostProcessAction action)
        {
            var bits = postProcessorActionBits[action.PostProcessor];
            var oldBits = bits;

            if (action.Enable)
            {
                bits |= (int)action.ActionBit;
            }
            else
            {
                bits &= ~(int)action.ActionBit;
            }

            postProcessorActionBits[action.PostProcessor] = bits;

            if ((oldBits == 0) == (bits == 0)) return;

            var animService = this.Environment.Services.GetService<IAnimationService>();
            switch (action.PostProcessor)
            {
                case PostProcesser.Grayscale:
                    if (action.TransitionTime != null && action.TransitionTime == TimeSpan.Zero)
                    {
                        animService.StopAnimation(this.grayscalePostProcessor.Weight);
                        grayscalePostProcessor.Weight.Value = action.Enable ? 1.0f : 0.0f;
                    }
                    else
                    {
                        if (action.Enable)
                        {
                            animService.StartAnimation
                                (new SingleTargetAnimation(1.0f, action.TransitionTime.HasValue ? (float)action.TransitionTime.Value.TotalSeconds : 1.0f / 5, new QuadraticEase()),
                                grayscalePostProcessor.Weight,
                                new SnapshotAndReplace());
                        }
                        else
                        {
                            animService.StartAnimation
                                (new SingleTargetAnimation(0.0f, action.TransitionTime.HasValue ? (float)action.TransitionTime.Value.TotalSeconds : 1.0f / 10, new QuadraticEase(EasingMode.Out)),
                                grayscalePostProcessor.Weight,
                                new SnapshotAndReplace());
                        }
                    }
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        private void OnHoverpatchChanged(object sender, EventArgs e)
        {
        }

        #region Detail Window

        /// <summary>
        /// A null patch clears the selection highlight and the detail window; selecting a city
        /// center also plays a sound.
        /// </summary>
        private void OnPatchClicked(Patch patch)
        {
            this.patchSelectionHelper.SelectedPatch = patch;

            this.detailWindow.Model = patch;

            if (patch != null && patch.IsCityCenter)
            {
                this.audioManager.PlayEventFireAndForget("GNT_Sounds", "UI/Select_City", 1);
            }
            
        }

	    /// <summary>
	    /// Lets a scripted action select a patch exactly as a click would, including the sound.
	    /// </summary>
	    private void OnSelectPatchAction(SelectPatchAction obj)
		{
			this.OnPatchClicked(obj.Patch);
		}

        #endregion

        #region Ambassadors
        /// <summary>
        /// Returns a message only when the selected giant does not accept ambassadors; otherwise it
        /// returns null, leaving the screen without a tooltip.
        /// </summary>
        private string BuildAmbassadorTooltip(Ambassador ambassador)
        {
            if (!this.SelectedGiant.AcceptsAmbassadors)
                return "You cannot pick up this ambassador, because other giants have fewer ambassadors.";
            return null;
        }

        /// <summary>
        /// Joins the non-zero buff modifiers with commas, dropping any within 0.001 of zero, and
        /// uses the display name from giantBuffVisualNames where one exists. Example: modifier 2 on
        /// a property mapped to N and -1 on an unmapped property P give "+2 N, -1 P".
        /// </summary>
        private string BuildBuffString(IEnumerable<AmbassadorBuff> buffs)
        {
            return string.Join(", ",
                buffs.Where(buf => Math.Abs(buf.Modifier - 0) > 0.001)
                .Select(buf =>
                    string.Format("{0}{1} {2}",
                        buf.Modifier > 0 ? "+" : "", 
                        buf.Modifier,
                        giantBuffVisualNames.ContainsKey(buf.Property) ? giantBuffVisualNames[buf.Property] : buf.Property))
                );
        }

        #endregion

        #region Camera
        /// <summary>
        /// Passes through to the camera controller's own serialization; valid only after OnLoad has
        /// created the controller.
        /// </summary>
        public Token GetSerializedCameraController()
        {
            return this.cameraController.Serialize();
        }

        public void DeserializeCameraController(Token token)
        {
            this.cameraController.Deserialize(token);
        }

        #endregion

        #region IAbilitySelectionContext Members

        /// <summary>
        /// The ability currently shown on the cursor; ResetPerformerToDefault sets it back to
        /// default(Ability).
        /// </summary>
        public Ability Ability
        {
            get { return this.cursorManager.ActiveAbility; }
        }

        /// <summary>
        /// Null until a giant representation has been selected.
        /// </summary>
        public Giant SelectedGiant
        {
            get { return this.selectedGiantRepresentation != null ? this.selectedGiantRepresentation.Model : null; }
        }

        /// <summary>
        /// Raised when an item or patch ability performer is created and when the default performer
        /// is restored; a passive ability never arms a performer and does not raise it.
        /// </summary>
        public event EventHandler OnAbilitySelectionChanged;

        protected virtual void OnOnAbilitySelectionChanged()
        {
            // Copying the delegate to a local keeps the null check and the call working on the
            // same handler list.
            EventHandler handler = OnAbilitySelectionChanged;
            if (handler != null) handler(this, EventArgs.Empty);
        }
        #endregion

        /// <summary>
        /// Pushes a Message through the receive pump with PumpSingle, carrying the error text on
        /// failure or the file name on success.
        /// </summary>
        protected override void OnScreenshot(string name, Exception error)
        {
            if (error != null)
            {
                this.receiveActionPump.PumpSingle(new Message("Error creating screenshot: {0}", error.Message));
                return;
            }

            this.receiveActionPump.PumpSingle(new Message("Created screenshot '{0}'", name));
        }

        /// <summary>
        /// Animates PauseWeight to 1 or 0 over 0.1 s only when the paused state changes, so
        /// repeated identical pause actions do not restart the fade.
        /// </summary>
        private void OnPause(PauseAction obj)
        {
            var pause = obj.IsPaused;

            if(pause != isPaused)
            {
                var animService = this.Environment.Services.GetService<IAnimationService>();
                animService.StartAnimation(
                        new SingleTargetAnimation(pause ? 1 : 0, 0.1f, new QuadraticEase()), PauseWeight, new SnapshotAndReplace()).UpdateAndApply();

            }

            isPaused = pause;
            
        }

	    /// <summary>
	    /// Model time seen at the previous update; first set in OnLoad.
	    /// </summary>
	    private TimeSpan lastPlanetTime;
	    /// <summary>
	    /// Created in OnLoad as a planet component; its visibility follows this screen's IsEnabled.
	    /// </summary>
	    private HighlightComponent highlightComponent;
    }
}
