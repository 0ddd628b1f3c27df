/*
 * Draws one 48 by 48 ability button for a fixed slot of the selected giant. Setting SelectedGiant
 * looks up the ability in that slot and rebinds the control: description, normal and disabled
 * icons, tooltip, and the LevelChanged subscription. A click, or the slot's hotkey, queues a
 * SelectGiantAbility action only when an ability is bound, it is castable and the control is
 * enabled. Each update shows the cooldown overlay while the ability has no charges, and reapplies
 * the upgrade highlight from the flag set by HighlightUpgrade. OnLoad creates the description
 * table, icon atlas and highlight that the rebinding uses, so it must run before SelectedGiant is
 * assigned.
 */
using System;
using System.Text;
using Reus.View.Ambassadors;
using Reus.View.Common;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Reus.Actions;
using Reus.Localization;
using Reus.Model;
using Reus.Model.Giants;
using Reus.Settings.Model;
using Reus.Settings.View;
using Reus.View.UI.Controls;
using QuaviBex;
using QuaviBex.Animation;
using QuaviBex.Animation.Easing;
using QuaviBex.Animation.Transitions;
using QuaviBex.Audio;
using QuaviBex.Extensions;
using QuaviBex.Game;
using QuaviBex.Graphics;
using QuaviBex.UI;
using QuaviBex.UI.Controls;

namespace Reus.View.UI.Giants {
	/// <summary>
	/// Represents an ability of a giant.
	/// </summary>
	internal class GiantAbility : UIControl, IRepresentation<Model.Giants.GiantAbility> {
		/// <summary>
		/// Starts at 0 and is driven only by the hover animations; other code reads it through
		/// HoverOpacity.
		/// </summary>
		private readonly QuaviBex.Animation.AnimationProperty<float> hoverOpacity = new QuaviBex.Animation.AnimationProperty<float>(0);
		private readonly AbilitySlot slot;
		private readonly UserActionPump actionPump;
		private Model.Giants.GiantAbility ability;
		private AbilityDescription abilityDesc;
		private IAnimationService animationService;
		private ContentManager contentManager;
		private AbilityDescriptionCollection abilityDescriptionCollection;
		private TextureAtlas iconAtlas;
		private TextureAtlasSprite iconSprite;
		private TextureAtlasSprite iconSpriteDisabled;
		private CooldownControl cooldown;
		/// <summary>
		/// Set only by HighlightUpgrade and read every frame in OnUpdate.
		/// </summary>
		private bool showingUpgrade;
		private Giant selectedGiant;
		private SlotVisualControl upgradeHighlight;

		/// <summary>
		/// Gets the <see cref="float"/> to modify the opacity of the ability icon.
		/// </summary>
		public float HoverOpacity { get { return this.hoverOpacity.AnimationValue; } }

		public TextureAtlasSprite Icon {
			get {
				// The disabled sprite is used when the ability cannot be cast or the control
				// itself is disabled.
				return !this.Model.IsCastable || !IsEnabled ? this.iconSpriteDisabled : this.iconSprite;
			}
		}

		public AbilitySlot Slot { get { return this.slot; } }
		/// <summary>
		/// Gets the <see cref="CooldownControl"/> of the ability.
		/// </summary>
		public CooldownControl CooldownControl { get { return this.cooldown; } }

		/// <summary>
		/// Signature is always Q. Every other slot depends on the giant type; for example, a Rock
		/// giant's YellowSun slot is W. It returns None when no ability is bound, or when the slot
		/// or giant type is not in the table.
		/// </summary>
		public Keys Hotkey {
			get {
				Keys result = Keys.None;
				if (this.ability == null) {
					return result;
				}
				switch (this.slot) {
					case AbilitySlot.Signature:
						result = Keys.Q;
						break;
					case AbilitySlot.RedSun:
					    if (ability.Giant.Type == GiantType.Forest) {
					        result = Keys.W;
					    } else if (ability.Giant.Type == GiantType.Ocean) {
					        result = Keys.D;
					    } else if (ability.Giant.Type == GiantType.Rock) {
					        result = Keys.E;
					    } else if (ability.Giant.Type == GiantType.Swamp) {
					        result = Keys.E;
					    }
					    break;
					case AbilitySlot.RedMoon:
					    if (ability.Giant.Type == GiantType.Forest) {
					        result = Keys.R;
					    } else if (ability.Giant.Type == GiantType.Ocean) {
					        result = Keys.R;
					    } else if (ability.Giant.Type == GiantType.Rock) {
					        result = Keys.D;
					    } else if (ability.Giant.Type == GiantType.Swamp) {
					        result = Keys.S;
					    }
					    break;
					case AbilitySlot.YellowSun:
					    if (ability.Giant.Type == GiantType.Forest) {
					        result = Keys.D;
					    } else if (ability.Giant.Type == GiantType.Ocean) {
					        result = Keys.E;
					    } else if (ability.Giant.Type == GiantType.Rock) {
					        result = Keys.W;
					    } else if (ability.Giant.Type == GiantType.Swamp) {
					        result = Keys.F;
					    }
						break;
					case AbilitySlot.YellowMoon:
					    if (ability.Giant.Type == GiantType.Forest) {
					        result = Keys.F;
					    } else if (ability.Giant.Type == GiantType.Ocean) {
					        result = Keys.S;
					    } else if (ability.Giant.Type == GiantType.Rock) {
					        result = Keys.R;
					    } else if (ability.Giant.Type == GiantType.Swamp) {
					        result = Keys.R;
					    }
						break;
					case AbilitySlot.BlueSun:
					    if (ability.Giant.Type == GiantType.Forest) {
					        result = Keys.E;
					    } else if (ability.Giant.Type == GiantType.Ocean) {
					        result = Keys.W;
					    } else if (ability.Giant.Type == GiantType.Rock) {
					        result = Keys.F;
					    } else if (ability.Giant.Type == GiantType.Swamp) {
					        result = Keys.W;
					    }
						break;
					case AbilitySlot.BlueMoon:
					    if (ability.Giant.Type == GiantType.Forest) {
					        result = Keys.S;
					    } else if (ability.Giant.Type == GiantType.Ocean) {
					        result = Keys.F;
					    } else if (ability.Giant.Type == GiantType.Rock) {
					        result = Keys.S;
					    } else if (ability.Giant.Type == GiantType.Swamp) {
					        result = Keys.D;
					    }
						break;
				}
				return result;
			}
		}

		/// <summary>
		/// Gets or sets the <see cref="Giant"/> owning the model.
		/// </summary>
		public Giant SelectedGiant {
			get { return this.selectedGiant; }
			set {
				this.selectedGiant = value;

				Model.Giants.GiantAbility previous = this.ability;
				// The ability is looked up by this control's slot. The previous one is kept so its
				// LevelChanged handler can be removed.
				this.ability = this.selectedGiant.Abilities[this.slot];
				this.OnAbilityChanged(previous, this.ability);
			}
		}

		public Model.Giants.GiantAbility Model {
			get { return this.ability; }
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="GiantAbility"/> class.
		/// </summary>
		/// <param name="centerPosition">The center position of the <see cref="GiantAbility"/>.</param>
		/// <param name="slot">The <see cref="AbilitySlot"/> representing this <see cref="GiantAbility"/>.</param>
		/// <param name="actionPump">The <see cref="UserActionPump"/>.</param>
		public GiantAbility(Vector2 centerPosition, AbilitySlot slot, UserActionPump actionPump) {
			this.slot = slot;
			this.actionPump = actionPump;

			this.Width = 48;
			this.Height = 48;
			// Converts the center to a top-left corner. A center of (100, 60) gives X 76 and Y 36.
			this.X = centerPosition.X - this.Width / 2;
			this.Y = centerPosition.Y - this.Height / 2;
			this.Style = "GiantAbility";
		}

		protected override void OnLoad() {
			base.OnLoad();
			this.contentManager = Environment.Services.GetService<ContentManager>();
			this.animationService = Environment.Services.GetService<IAnimationService>();
			this.abilityDescriptionCollection = this.contentManager.Load<AbilityDescriptionCollection>("Settings/View/AbilitiesI18n");
			this.iconAtlas = this.contentManager.Load<TextureAtlas>("Textures/Icons/Ability Icons/AbilityIcons");
			// The initial range and value are overwritten in OnUpdate whenever the ability is on
			// cooldown.
			this.cooldown = new CooldownControl {
				Minimum = 0,
				Maximum = 1,
				Value = 0.5f,
				Style = "AbilityButton.Cooldown",
				VerticalAlignment = QuaviBex.UI.VerticalAlignment.Stretch,
				HorizontalAlignment = QuaviBex.UI.HorizontalAlignment.Stretch
			};
			this.Children.Add(this.cooldown);

			upgradeHighlight = new SlotVisualControl {
				Style = "GiantAbility.Upgrade"
			};
			// Visibility follows opacity: the highlight is visible only while its coerced opacity
			// is above 0, so setting opacity to 0 hides it.
			upgradeHighlight.Properties.Get(UIControl.OpacityPropertyMeta).Changed += (s, e) => upgradeHighlight.IsVisible =  0 < e.CoercedValue;
			upgradeHighlight.Opacity = 0;
			upgradeHighlight.X = -10; //prevents a flash when a control is added
			showingUpgrade = false;
			this.Children.Add(upgradeHighlight);
		}

		private string BuildToolTip() {
		    StringBuilder builder = new StringBuilder();
            // Needs abilityDesc to be set. It is called only from OnAbilityChanged when an ability
            // is bound.
            builder.Append(L.Get(LHelper.Parse(abilityDesc.Name)));
		    if (Hotkey != Keys.None) {
		        // The hotkey and level part appears only for slots that have a hotkey. For a
		        // Signature ability at level 2 this appends "([Hotkey:Q])" and then the localized
		        // level label with 2.
		        builder.Append($" ([Hotkey:{Hotkey}]) ({L.Get(LK.Level)}: {this.ability.Level})");
		    }
            var descriptions = abilityDesc.Descriptions;
            string text = descriptions == null ? null : descriptions.GetDescriptionFor(Model);
		    if (!string.IsNullOrEmpty(text)) {
			    // The escaped backslashes make this append the literal text \n\n rather than
			    // newline characters, followed by the trimmed description.
			    builder.Append("\\n\\n" + text.Trim());
		    }
			return builder.ToString();
		}

		private void OnAbilityChanged(Model.Giants.GiantAbility previousAbility, Model.Giants.GiantAbility giantAbility) {
			// The description is resolved before the null check on the previous ability, so a
			// bound ability must have an entry in the collection.
			this.abilityDesc = giantAbility == null ? null : this.abilityDescriptionCollection[giantAbility.Ability];
			if (previousAbility != null) {
				previousAbility.LevelChanged -= this.OnLevelChanged;
			}

			if (giantAbility != null) {
				// A missing icon name or an icon absent from the atlas both fall back to the
				// placeholder sprite.
				if (this.abilityDesc.Icon == null || !this.iconAtlas.Sprites.TryGet(this.abilityDesc.Icon, out this.iconSprite)) {
					this.iconSprite = this.iconAtlas.Sprites["Ability_Placeholder"];
				}
				// The disabled sprite's name is derived from the normal one: a sprite named X is
				// looked up as "Disabled/X_disabled", with no fallback.
				this.iconSpriteDisabled = this.iconAtlas.Sprites["Disabled/" + this.iconSprite.Name + "_disabled"];

				base.ToolTip = this.BuildToolTip();

				giantAbility.LevelChanged += this.OnLevelChanged;
				// At maximum level the highlight shows its Locked visual state.
				upgradeHighlight.IsLocked = giantAbility.Level == giantAbility.MaxLevel;
			} else {
				this.iconSprite = null;
				this.iconSpriteDisabled = null;
				base.ToolTip = null;
			}
		}

		private void OnLevelChanged(object sender, EventArgs e) {
			// Passing the same ability as both old and new removes the handler and adds it back,
			// so it stays subscribed once. The tooltip is also rebuilt with the new level.
			this.OnAbilityChanged(this.Model, this.Model);
			upgradeHighlight.IsLocked = ability.Level == ability.MaxLevel;
		}

		protected override void OnMouseEntered() {
			if (this.Model != null && this.Model.IsCastable) {
				// The hover animation plays only for a castable ability.
				this.animationService.StartAnimation(new AnimationClip<float>(new SingleFromToAnimation(1, 0.7f, 0.5f, new HermiteEase(EasingMode.EaseInOut))), this.hoverOpacity, new ReplaceTransition(System.TimeSpan.FromMilliseconds(128)));
			}
			base.OnMouseEntered();
		}

		protected override void OnMouseLeft() {
			// Leaving always starts an animation, even when entering started none.
			this.animationService.StartAnimation(new SingleTargetAnimation(0, 0.2f, new HermiteEase(EasingMode.EaseInOut)), this.hoverOpacity, new SnapshotAndReplace());
			base.OnMouseLeft();
		}

		protected override bool OnMousePressed(QuaviBex.Input.MouseButtons button, bool isDoubleClick) {
			// A handled click returns true; otherwise the base control gets the click.
			if (this.ability != null && Model.IsCastable && ActualIsEnabled) {
				actionPump.Queue(new SelectGiantAbility(selectedGiant, ability.Ability));
				return true;
			}
			return base.OnMousePressed(button, isDoubleClick);
		}

		protected override bool OnKeyPressed(Keys key, bool repetition) {
			// Hotkey is None when no ability is bound. The null and castability checks still guard
			// the queued action.
			if (key == Hotkey && ActualIsEnabled && this.ability != null && Model.IsCastable) {
				actionPump.Queue(new SelectGiantAbility(selectedGiant, ability.Ability));
				return true;
			}
			return base.OnKeyPressed(key, repetition);
		}

		protected override void OnUpdate(GameTime gameTime) {
			bool onCooldown = false;
			if (this.Model != null) {
				// The chained assignment shows the overlay exactly when charges reach 0. With no
				// ability bound, the overlay's visibility is left as it was.
				onCooldown = this.cooldown.IsVisible = this.Model.NumCharges == 0;
			}
			if (onCooldown) {
				this.cooldown.Maximum = this.Model.CooldownTime;
				// Fills by elapsed time: with CooldownTime 10 and CurrentCooldownTime 4, Value is
				// 6 out of a Maximum of 10.
				this.cooldown.Value = this.Model.CooldownTime - this.Model.CurrentCooldownTime;
			}
			base.OnUpdate(gameTime);

			// Opacity is reapplied every frame, so the highlight always matches the flag from the
			// latest HighlightUpgrade call.
			if (showingUpgrade) {
				upgradeHighlight.Opacity = 1;
			} else {
				upgradeHighlight.Opacity = 0;

			}
		}

		public void HighlightUpgrade(bool highlight) {
			if (highlight) {
				// Opacity is also set right away, so the change shows without waiting for the next
				// update.
				this.showingUpgrade = true;
				this.upgradeHighlight.Opacity = 1;
			} else {
				this.showingUpgrade = false;
				this.upgradeHighlight.Opacity = 0;
			}
		}

		/// <summary>
		/// Exposes "Locked" or "Default" as its visual state, based on IsLocked, so the highlight's
		/// style can look different at maximum level.
		/// </summary>
		private class SlotVisualControl : UIControl {

			public bool IsLocked { get; set; }

			public override string VisualState {
				get { return IsLocked ? "Locked" : "Default"; }
			}
		}
	}
}
