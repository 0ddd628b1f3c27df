/*
 * Drives the panel for the currently selected giant, which shows health, a portrait, seven ability
 * slots, four ambassador slots, and walk and pickup buttons. Assigning GiantRepresentation
 * detaches the model event handlers from the previous giant and attaches them to the new one. The
 * panel fades in or out only when the selection goes from none to some, or from some to none.
 * Clicks and the A hotkey queue SelectGiantAbility actions on the shared UserActionPump. The last
 * ambassador passed to HighlightAmbassadorChanges is remembered and applied again whenever another
 * giant loads. OnLoad must run before a giant is assigned, because LoadGiant writes to controls
 * created there.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Reus.View.Common;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Reus.Actions;
using Reus.Localization;
using Reus.Model;
using Reus.Model.Buffs;
using Reus.Model.Giants;
using Reus.Settings;
using Reus.Settings.Model;
using Reus.Settings.Model.Ambassadors;
using Reus.Settings.View;
using Reus.View.Giants;
using Reus.View.UI.Controls;
using QuaviBex;
using QuaviBex.Animation;
using QuaviBex.Animation.Easing;
using QuaviBex.Animation.Transitions;
using QuaviBex.Graphics;
using QuaviBex.Input;
using QuaviBex.UI.Controls;

namespace Reus.View.UI.Giants {
    /// <summary>
    /// Its Model property reads through the selected GiantRepresentation, so it throws when nothing
    /// is selected.
    /// </summary>
    public class GiantBar : UIControl, IRepresentation<Giant> {
        private readonly UserActionPump actionPump;
        private readonly ICameraController cameraController;

        public GiantBar(UserActionPump actionPump, ICameraController cameraController) {
            this.actionPump = actionPump;
            this.cameraController = cameraController;
            this.Style = "GiantBar";
            // The bar starts fully transparent, and OnShow fades it to 1 when the first giant is
            // selected.
            this.Opacity = 0;
        }

        protected override void OnLoad() {
            base.OnLoad();

            this.animationService = this.Environment.Services.GetService<IAnimationService>();
            this.contentManager = this.Environment.Services.GetService<ContentManager>();
            this.buffDescriptions = this.contentManager.Load<GiantBuffDescriptionDatabase>("Settings/View/Buffs");
            this.abilityDescriptionCollection = this.contentManager.Load<AbilityDescriptionCollection>("Settings/View/AbilitiesI18n");
            this.buffIcons = this.contentManager.Load<TextureAtlas>("Textures/Icons/Buffs/Icons");

            // These bar values are placeholders; LoadGiant replaces both Maximum and Value with
            // the giant's real health.
            this.healthBar = new ProgressBar { Style = "GiantBar.Health", Value = 0.5f, Maximum = 1.0f };
            this.Children.Add(this.healthBar);

            this.staminaBar = new ProgressBar { Style = "GiantBar.Stamina", Value = 0.5f, Maximum = 1.0f };

            this.portrait = new Portrait(() => this.Model.Patch, this.cameraController) { Style = "GiantBar.Portrait" };
            this.Children.Add(this.portrait);

            // The index order here is fixed: 0 Signature, 1 RedSun, 2 RedMoon, 3 YellowSun, 4
            // YellowMoon, 5 BlueSun, 6 BlueMoon. LoadGiant moves slots by index, so this mapping
            // must not change.
            this.abilities = new GiantAbility[7];

            this.Children.Add(this.abilities[0] = new GiantAbility(new Vector2(205, 64), AbilitySlot.Signature, this.actionPump));
            this.Children.Add(this.abilities[1] = new GiantAbility(new Vector2(292, 64), AbilitySlot.RedSun, this.actionPump));
            this.Children.Add(this.abilities[2] = new GiantAbility(new Vector2(365, 64), AbilitySlot.RedMoon, this.actionPump));
            this.Children.Add(this.abilities[3] = new GiantAbility(new Vector2(429, 64), AbilitySlot.YellowSun, this.actionPump));
            this.Children.Add(this.abilities[4] = new GiantAbility(new Vector2(493, 64), AbilitySlot.YellowMoon, this.actionPump));
            this.Children.Add(this.abilities[5] = new GiantAbility(new Vector2(568, 64), AbilitySlot.BlueSun, this.actionPump));
            this.Children.Add(this.abilities[6] = new GiantAbility(new Vector2(632, 64), AbilitySlot.BlueMoon, this.actionPump));

            // The ambassadors array is created with length 4 at its declaration, so these four
            // writes fill it completely.
            this.Children.Add(this.ambassadors[0] = new AmbassadorControl(0) { X = 28, Y = 5 });
            this.Children.Add(this.ambassadors[1] = new AmbassadorControl(1) { X = 14, Y = 34 });
            this.Children.Add(this.ambassadors[2] = new AmbassadorControl(2) { X = 14, Y = 65 });
            this.Children.Add(this.ambassadors[3] = new AmbassadorControl(3) { X = 26, Y = 94 });

            var walkAbility = this.abilityDescriptionCollection[Ability.Move];
            var walkButton = new FancyButton { Style = "GiantUI.Move" };
            walkButton.Click += this.OnWalkClicked;
            // Descriptions.First() throws if the walk ability has no description entries.
            walkButton.ToolTip += string.Format("{0}\\n{1}",
                L.Get(LHelper.Parse(walkAbility.Name)),
                L.Get(LHelper.Parse(walkAbility.Descriptions.First().Description)));
            this.Children.Add(walkButton);

            var moveAbility = this.abilityDescriptionCollection[Ability.PickupAmbassador];
            this.pickupButton = new FancyButton { Style = "GiantUI.Pickup" };
            this.pickupButton.Click += this.OnPickupClicked;
            // The tooltip names the same A hotkey that OnKeyPressed handles.
            this.pickupButton.ToolTip += string.Format("{0} ([Hotkey:A])\\n{1}",
                L.Get(LHelper.Parse(moveAbility.Name)),
                L.Get(LHelper.Parse(moveAbility.Descriptions.First().Description)));
            this.Children.Add(this.pickupButton);
        }

        /// <summary>
        /// The new selection is already in the giant field, and only the previous one arrives as
        /// the argument. Unloading before loading means reassigning the same representation leaves
        /// each handler subscribed once. Switching directly between two giants runs neither OnShow
        /// nor OnHide, so the panel stays visible.
        /// </summary>
        private void OnSelectionChanged(GiantRepresentation previousGiant) {
            if (previousGiant != null) {
                this.UnloadGiant(previousGiant.Model);
            }

            if (this.giant != null) {
                this.LoadGiant(this.giant.Model);
            }

            if (previousGiant != null && this.giant == null) {
                this.OnHide();
            } else if (this.giant != null && previousGiant == null) {
                this.OnShow();
            }
        }

        /// <summary>
        /// Copies the giant's current health, subscribes to health and ambassador changes, and
        /// points every ability and ambassador control at the giant.
        /// </summary>
        private void LoadGiant(Giant giant) {
            this.healthBar.Maximum = (float)(float)giant.MaxHealth;
            this.healthBar.Value = giant.Health;
            giant.MaxHealth.PropertyChanged += this.OnMaxHealthChanged;
            giant.PropertyChanged[GiantProperties.Health] += this.OnHealthChanged;
            this.LoadPortrait(giant);

            foreach (GiantAbility ability in this.abilities) {
                ability.SelectedGiant = giant;
            }

            for (int i = 0; i < this.ambassadors.Length; ++i) {
                this.ambassadors[i].SelectedGiant = giant;
            }

            // Slots 1 to 6 are reordered by giant type while the signature slot stays at 205. For
            // a Forest giant the order becomes RedSun 260, BlueSun 340, RedMoon 400, BlueMoon 460,
            // YellowSun 540, YellowMoon 600. Any other type keeps whatever X positions the slots
            // already have, from OnLoad or from the previously loaded giant.
            if (giant.Type == GiantType.Forest) {
                this.abilities[1].X = 260;
                this.abilities[5].X = 340;
                this.abilities[2].X = 400;
                this.abilities[6].X = 460;
                this.abilities[3].X = 540;
                this.abilities[4].X = 600;
            } else if (giant.Type == GiantType.Ocean) {
                this.abilities[5].X = 260;
                this.abilities[3].X = 340;
                this.abilities[2].X = 400;
                this.abilities[4].X = 460;
                this.abilities[1].X = 540;
                this.abilities[6].X = 600;
            } else if (giant.Type == GiantType.Rock) {
                this.abilities[3].X = 260;
                this.abilities[1].X = 320;
                this.abilities[4].X = 400;
                this.abilities[6].X = 460;
                this.abilities[2].X = 520;
                this.abilities[5].X = 600;
            } else if (giant.Type == GiantType.Swamp) {
                this.abilities[5].X = 260;
                this.abilities[1].X = 320;
                this.abilities[4].X = 400;
                this.abilities[2].X = 460;
                this.abilities[6].X = 520;
                this.abilities[3].X = 600;
            }

            // The button state is set here once, and the two collection handlers subscribed below
            // keep it current afterwards.
            this.EnableDisablePickupButton();
            giant.Ambassadors.CollectionChanged += this.OnGiantAmbassadorCollectionChanged;
            giant.Planet.Ambassadors.CollectionChanged += this.OnPlanetAmbassadorCollectionChanged;
            // Reapplies the remembered ambassador highlight so it reflects the new giant's slots
            // and carried ambassadors.
            if (this.highlightAmbassador != null) {
                this.HighlightAmbassadorChanges(this.highlightAmbassador);
            }
        }

        private void OnPlanetAmbassadorCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {
            this.EnableDisablePickupButton();
        }

        /// <summary>
        /// The button is enabled only when the giant carries fewer than 4 ambassadors and the
        /// planet still has at least one. For example, 3 carried and 2 on the planet enables it,
        /// while 4 carried disables it.
        /// </summary>
        private void EnableDisablePickupButton() {
            var maxAmb = (this.Model.Ambassadors.Count < 4);
            var available = this.Model.Planet.Ambassadors.Count > 0;
            this.pickupButton.IsEnabled = maxAmb && available;
        }

        private void OnGiantAmbassadorCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {
            this.EnableDisablePickupButton();
        }

        private void LoadLabelImages(Giant giant) {
            this.labelRed.Texture = this.LoadLabelTexture("Red", giant.Settings.AbilityCategoryRed);
            this.labelYellow.Texture = this.LoadLabelTexture("Yellow", giant.Settings.AbilityCategoryYellow);
            this.labelBlue.Texture = this.LoadLabelTexture("Blue", giant.Settings.AbilityCategoryBlue);
        }

        /// <summary>
        /// AbilityCategory.None gives a null texture. Any other category builds a renderer key, for
        /// example "GiantUI.Label.Red." followed by the category name.
        /// </summary>
        private Texture2D LoadLabelTexture(string label, AbilityCategory category) {
            if (category == AbilityCategory.None) return null;

            return this.Screen.Renderer.GetTexture(string.Format("GiantUI.Label.{0}.{1}", label, category));
        }

        /// <summary>
        /// Removes exactly the four subscriptions that LoadGiant adds. Ability and ambassador
        /// controls keep their SelectedGiant until the next LoadGiant.
        /// </summary>
        private void UnloadGiant(Giant giant) {
            giant.MaxHealth.PropertyChanged -= this.OnMaxHealthChanged;
            giant.PropertyChanged[GiantProperties.Health] -= this.OnHealthChanged;
            giant.Ambassadors.CollectionChanged -= this.OnGiantAmbassadorCollectionChanged;
            giant.Planet.Ambassadors.CollectionChanged -= this.OnPlanetAmbassadorCollectionChanged;
        }

        private void LoadPortrait(Giant giant) {
            // Chooses the atlas level of detail closest to a 112 by 113 display size and copies
            // that level's texture and source rectangle to the portrait.
            TextureAtlas atlas = contentManager.Load<TextureAtlas>("Textures/Icons/Portraits/Icons");
            TextureAtlasSprite sprite = atlas.Sprites[this.GetPortraitTextureByType(giant.Type)];
            var texture = sprite.GetOptimalLODLevel(new Vector2(112, 113));
            this.portrait.Texture = texture.Texture;
            this.portrait.SourceRectangle = texture.SourceRectangle;
        }

        /// <summary>
        /// Any type other than Forest, Rock or Swamp falls through to the ocean portrait.
        /// </summary>
        private string GetPortraitTextureByType(GiantType type) {
            switch (type) {
                case GiantType.Forest:   return "Giant_portraits/forest_giant_portrait";
                case GiantType.Rock:     return "Giant_portraits/rock_giant_portrait";
                case GiantType.Swamp:    return "Giant_portraits/swamp_giant_portrait";

                default:                 return "Giant_portraits/ocean_giant_portrait";
            }
        }

        /// <summary>
        /// Both handlers refresh both the maximum and the value from the model, whichever one
        /// changed.
        /// </summary>
        private void OnMaxHealthChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e) {
            this.healthBar.Maximum = (float)(float)this.Model.MaxHealth;
            this.healthBar.Value = this.Model.Health;
        }

        private void OnHealthChanged(object sender, PropertyChangedEventArgs<GiantProperties> e) {
            this.healthBar.Maximum = (float)(float)this.Model.MaxHealth;
            this.healthBar.Value = this.Model.Health;
        }

        /// <summary>
        /// Fades opacity to 0 over 0.1 with a Hermite ease-out; OnShow is the same animation
        /// targeting 1.
        /// </summary>
        private void OnHide() {
            this.animationService.StartAnimation(new SingleTargetAnimation(0, 0.1f, new HermiteEase(EasingMode.Out)), this.Properties.Get<float>(UIControl.OpacityPropertyMeta), new SnapshotAndReplace());
        }

        private void OnShow() {
            this.animationService.StartAnimation(new SingleTargetAnimation(1, 0.1f, new HermiteEase(EasingMode.Out)), this.Properties.Get<float>(UIControl.OpacityPropertyMeta), new SnapshotAndReplace());
        }

        /// <summary>
        /// Consumes a mouse press only while a giant is selected and the bar is actually visible.
        /// </summary>
        protected override bool OnMousePressed(MouseButtons button, bool isDoubleClick) {
            return this.giant != null && this.ActualIsVisible;
        }

        /// <summary>
        /// Keeps the selected ability's slot at full opacity and moves the others to 0.5, and a
        /// null argument restores every dimmed slot. transparentAbilities records which slots are
        /// currently at 0.5. Only slots whose state changes get a new animation. For example,
        /// changing the selection from slot 2 to slot 3 runs the 1.0 animation on slot 3 and the
        /// 0.5 animation on slot 2, and leaves the other five slots alone. Slots without a model
        /// never match the selection, so they are dimmed too.
        /// </summary>
        public void HighlightAbilityUse(Reus.Model.Giants.GiantAbility selectedAbility) {
            var show = new SingleTargetAnimation(1.0f, 0.3f, new QuadraticEase());
            var hide = new SingleTargetAnimation(0.5f, 0.3f, new QuadraticEase());

            if (selectedAbility == null) {
                if (this.transparentAbilities != null) {
                    foreach (var ability in this.transparentAbilities) {
                        this.animationService.StartAnimation(show, ability.Properties.Get<float>(UIControl.OpacityPropertyMeta), new SnapshotAndReplace());
                    }
                }
                this.transparentAbilities = new GiantAbility[0];
            }
            else {
                var nonTransparent = this.abilities.Where(a => a.Model != selectedAbility).ToArray();

                var beTransparent = this.transparentAbilities.Except(nonTransparent);
                foreach (var ability in beTransparent) {
                    this.animationService.StartAnimation(show, ability.Properties.Get<float>(UIControl.OpacityPropertyMeta), new SnapshotAndReplace());
                }

                var beOpaque = nonTransparent.Except(this.transparentAbilities);
                foreach (var ability in beOpaque) {
                    this.animationService.StartAnimation(hide, ability.Properties.Get<float>(UIControl.OpacityPropertyMeta), new SnapshotAndReplace());
                }

                this.transparentAbilities = nonTransparent;
            }
        }

        private void OnWalkClicked(object sender, EventArgs e) {
            this.actionPump.Queue(new SelectGiantAbility(this.Model, Ability.Move));
        }

        private void OnPickupClicked(object sender, EventArgs e) {
            this.actionPump.Queue(new SelectGiantAbility(this.Model, Ability.PickupAmbassador));
        }

        /// <summary>
        /// Handles only the first press of A, not key repeats, and only when the pickup button is
        /// enabled and a giant is selected. Otherwise the key goes to the base handler.
        /// </summary>
        protected override bool OnKeyPressed(Keys key, bool repetition) {
            if (key == Keys.A && !repetition) {
                if (this.pickupButton.ActualIsEnabled && this.giant != null) {
                    this.actionPump.Queue(new SelectGiantAbility(this.Model, Ability.PickupAmbassador));
                    return true;
                }
            }
            return base.OnKeyPressed(key, repetition);
        }

        /// <summary>
        /// Does nothing, and remembers nothing, while no giant is selected. Otherwise it stores the
        /// ambassador so LoadGiant can apply it again later.
        /// </summary>
        public void HighlightAmbassadorChanges(Ambassador ambassador) {
            if (this.GiantRepresentation == null) {
                return;
            }

            this.highlightAmbassador = ambassador;
            var previouslyHighlightedAbilities = this.highlightedAbilities;

            if (ambassador == null) {
                this.highlightedAbilities = new GiantAbility[0];
            } else {
                List<AmbassadorBuff> ambassadorBuff = new List<AmbassadorBuff>(ambassador.Definition.AmbassadorBuffs);

                List<Ability> abilitiesToHighlight = new List<Ability>();
                if (ambassadorBuff.Any(b => b.Property == "PopA")) abilitiesToHighlight.Add(this.Model.Settings.AbilityRedSun);
                if (ambassadorBuff.Any(b => b.Property == "PopB")) abilitiesToHighlight.Add(this.Model.Settings.AbilityRedMoon);
                if (ambassadorBuff.Any(b => b.Property == "TechA")) abilitiesToHighlight.Add(this.Model.Settings.AbilityBlueSun);
                if (ambassadorBuff.Any(b => b.Property == "TechB")) abilitiesToHighlight.Add(this.Model.Settings.AbilityBlueMoon);
                if (ambassadorBuff.Any(b => b.Property == "WealthA")) abilitiesToHighlight.Add(this.Model.Settings.AbilityYellowSun);
                if (ambassadorBuff.Any(b => b.Property == "WealthB")) abilitiesToHighlight.Add(this.Model.Settings.AbilityYellowMoon);

                // Maps each slot to the number of levels the ambassador would add; only the keys
                // are used afterwards.
                var upgradablesInSlots = new Dictionary<GiantAbility, int>();

                // Only slots that have a model below its max level are considered.
                foreach (GiantAbility giantAbilityInSlot in this.abilities) {
                    if (giantAbilityInSlot.Model != null && giantAbilityInSlot.Model.Level < giantAbilityInSlot.Model.MaxLevel) {
                        // A PreciousMetals slot combined with a Hax ambassador discards any slots
                        // found so far and ends the scan, so that slot is highlighted alone.
                        if (giantAbilityInSlot.Model.Ability == Ability.PreciousMetals && ambassador.Definition.Type == AmbassadorType.Hax) {
                            upgradablesInSlots.Clear();
                            upgradablesInSlots.Add(giantAbilityInSlot, 1);
                            break;
                        }

                        var levels = giantAbilityInSlot.Model.Description.AbilityFactory.Settings.Levels;
                        int increase = 0;
                        // In MaxMode, an ambassador that would bring the carried count to 4 or
                        // more grants every remaining level. For example, level 1 of a max of 3
                        // gives 2.
                        if (this.Model.Planet.Settings.MaxMode && this.Model.Ambassadors.Count + 1 >= 4) {
                            increase = giantAbilityInSlot.Model.MaxLevel - giantAbilityInSlot.Model.Level;
                        }

                        // Otherwise each next level is simulated in turn, starting at the
                        // requirement entry indexed by the current level. Each specific required
                        // type consumes one matching ambassador from the carried ones plus the
                        // candidate. Each Any requirement counts as a wildcard. The level passes
                        // when every specific type is matched and the wildcards do not exceed the
                        // ambassadors left. The first failing level stops the count.
                        if(increase == 0) { 
                            for (int levelNum = giantAbilityInSlot.Model.Level; levelNum < giantAbilityInSlot.Model.Description.AbilityFactory.Settings.MaxLevel; levelNum++) {
                                bool canGoUp = true;
                                int specialsUsed = 0;

                                // The pool is rebuilt for every level, so each level is checked
                                // against the full set rather than against what earlier levels
                                // consumed. For example, with one carried Hax and a candidate of
                                // type T, a level needing [T, Any] consumes the candidate, leaves
                                // 1 ambassador for 1 wildcard, and passes.
                                var ambsAvailable = giant.Model.Ambassadors.ToList();
                                ambsAvailable.Add(ambassador);

                                foreach (var requirement in levels[levelNum].RequiredAmbassadorTypes) {
                                    if (requirement != AmbassadorType.Any && ambsAvailable.Any(a => a.Definition.Type == requirement)) {
                                        ambsAvailable.Remove(ambsAvailable.First(a => a.Definition.Type == requirement));
                                    } else if (requirement == AmbassadorType.Any) {
                                        specialsUsed = specialsUsed + 1;
                                    } else {
                                        canGoUp = false;
                                        break;
                                    }
                                }

                                if (!canGoUp || specialsUsed > ambsAvailable.Count) {
                                    break;
                                }

                                increase++;
                            }
                        }
                        if (increase > 0) upgradablesInSlots.Add(giantAbilityInSlot, increase);
                    }
                }

                this.highlightedAbilities = upgradablesInSlots.Keys.ToArray();
            }

            // Highlights are diffed in the same way as in HighlightAbilityUse: newly upgradable
            // slots are switched on, dropped slots are switched off, and unchanged slots are not
            // touched.
            foreach (var ability in this.highlightedAbilities.Except(previouslyHighlightedAbilities)) {
                ability.HighlightUpgrade(true);
            }

            foreach (var ability in previouslyHighlightedAbilities.Except(this.highlightedAbilities)) {
                ability.HighlightUpgrade(false);
            }
        }

        /// <summary>
        /// With no selection, the transparent bar never claims hits from the controls beneath it.
        /// </summary>
        public override bool HitTest(UIControl control, Vector2 position) {
            if (this.giant == null) {
                return false;
            }
            return base.HitTest(control, position);
        }

        /// <summary>
        /// Starts empty so that the first diff in HighlightAmbassadorChanges has a valid previous
        /// set.
        /// </summary>
        private GiantAbility[] highlightedAbilities = new GiantAbility[0];
        private AmbassadorControl[] ambassadors = new AmbassadorControl[4];
        private Dictionary<IGiantBuff, UIControl> buffControls = new Dictionary<IGiantBuff, UIControl>();
        /// <summary>
        /// Starts empty so the diffs in HighlightAbilityUse work before the first call.
        /// </summary>
        private GiantAbility[] transparentAbilities = new GiantAbility[0];

        public Giant Model {
            get { return this.giant.Model; }
        }

        /// <summary>
        /// The setter always runs OnSelectionChanged, even when the same value is assigned again.
        /// </summary>
        public GiantRepresentation GiantRepresentation {
            get { return this.giant; }
            set {
                GiantRepresentation previous = this.giant;
                this.giant = value;
                OnSelectionChanged(previous);
            }
        }

        protected bool HasSelection {
            get { return this.giant != null; }
        }

        private GiantRepresentation giant;
        private IAnimationService animationService;

        private ContentManager contentManager;
        private GiantBuffDescriptionDatabase buffDescriptions;
        private TextureAtlas buffIcons;
        private ProgressBar healthBar;
        private ProgressBar staminaBar;
        private Image portrait;
        private GiantAbility[] abilities;
        private Image labelRed;
        private Image labelBlue;
        private Image labelYellow;
        private FancyButton pickupButton;
        private AbilityDescriptionCollection abilityDescriptionCollection;
        /// <summary>
        /// Holds the last ambassador passed while a giant was selected, and is cleared when null is
        /// passed.
        /// </summary>
        private Ambassador highlightAmbassador;
    }
}
