/*
 * Drives one giant each frame: it lets the giant run its current state unless the giant is
 * venerable or dying, regenerates and checks health, and recharges ability cooldowns. Move,
 * ability and passive-ability actions arrive through the action pump, filtered to this giant, and
 * set the giant's state and target position directly. When health reaches zero it starts a
 * one-time death sequence that plays the "Dead" animation, locks camera and input, and later eases
 * game time down on the animation's "Slowmo" event; the giant is flagged dead when that animation
 * ends. Drops in health are reported through the giant's hurt event.
 */
using System;
using Microsoft.Xna.Framework;
using Reus.Actions;
using Reus.Localization;
using Reus.Model;
using Reus.Model.Giants;
using Reus.Model.Giants.States;

namespace Reus.Controller.Giants {
	public class GiantController : IController {
		#region Static Fields
		/// <summary>
		/// Health below this value counts as almost dead; only the crossing from at or above it to
		/// below it raises the almost-dead notice.
		/// </summary>
		private const float AlmostDeadHP = 40;
		#endregion
		#region Instance Start
		#region Constructor
		public GiantController (Planet planet, Giant giant, UserActionPump actionPump) {
			this.giant = giant;
			this.planet = planet;

			// MinValue overrides the field's Zero so the first hurt after creation can always
			// notify, whatever the planet's game time.
			lastHurtTime = TimeSpan.MinValue;

			giant.GiantHurt += NotifyHealth;
			actionPump
				.AddSink<GiantMoveAction> (OnMove, action => action.Giant == Giant);

			actionPump
				.AddSink<DoAbilityAction> (OnDoAbility, action => action.Giant == Giant);
			actionPump
				.AddSink<DoPassiveAbilityAction> (OnDoPassiveAbility, action => action.Giant == Giant);
			actionPump.AddSink (OnDoPickup, (PickupAction action) => action.Giant == Giant);
		}
		#endregion


		#endregion
		#region Instance End
		#region Properties
		public Giant Giant { get { return giant; } }
		public Planet Planet { get { return planet; } }
		#endregion
		#region Methods
		public void Update (GameTime gameTime) {
			if (newState != null) {
				giant.State = newState;
				newState = null;
			}
			// State processing stops once the giant is venerable or dying, so the death animation
			// is not interrupted by state changes.
			if (!Giant.Venerable && !Giant.IsDying) giant.ProcessState(planet.GameTime, gameTime.ElapsedGameTime);
			if (giant.IsDying) {
				// The time scale in force when dying begins is captured once; -1 marks it as not
				// yet captured.
				if (startTimeScale < 0) startTimeScale = Game.Controller.TimeScale;
				if (deathSlomo) {
					dyingTimer += gameTime.ElapsedGameTime;
					// Linear fade from the captured scale to targetTimeScale over
					// timeScaleFadeTime seconds, e.g. start 1 after 1.5 s gives 1 - 0.75 * 0.5 =
					// 0.625; once at or below the target it is pinned there.
					if (Game.Controller.TimeScale > targetTimeScale)
						Game.Controller.TimeScale = startTimeScale - (startTimeScale - targetTimeScale) * (float)(dyingTimer.TotalSeconds / timeScaleFadeTime);
					else Game.Controller.TimeScale = targetTimeScale;
				}
			}
			ProcessDamage(gameTime);
			AdvanceCooldowns((float)gameTime.ElapsedGameTime.TotalSeconds);
		}
		private void OnDoPickup (PickupAction action) {
			throw new Exception("Use an ability please..");
		}
		private void OnDoPassiveAbility (DoPassiveAbilityAction action) {
			Giant.Thoughts.Clear();
			((Model.Giants.Abilities.IPassiveAbility)action.Ability.AbilityFactory).Apply(Planet, Giant);
		}
		private void OnDoAbility (DoAbilityAction action) {
			giant.State = action.AbilityState;
			// Ambassador pickups and Void keep the giant's current target position.
			if (action.AbilityDescription.Ability != Settings.Model.Ability.PickupAmbassador && action.AbilityDescription.Ability != Settings.Model.Ability.Void)
				giant.TargetPosition = action.Position;
			if (action.AbilityDescription.Ability == Settings.Model.Ability.PickupAmbassador&&giant.AcceptsAmbassadors) {
				var pickupState = (PickupAmbassadorState)action.AbilityState;
				// Registers this giant as targeting the ambassador, and only when the giant
				// accepts ambassadors.
				pickupState.Ambassador.TargetedBy.Add(giant);
			}
		}
		protected void OnMove (GiantMoveAction action) {
			giant.State = new MoveState(action.Destination);
			giant.TargetPosition = action.Destination;
		}
		private void ProcessDamage (GameTime gameTime) {
			// Regen is a fraction of max health per second; HPRegen 0.01 with MaxHealth 200 gives
			// 2 HP per second.
			// Clamped in the same step, so a giant at full health never goes over and back down,
			// which its hurt notice would take for damage.
			Giant.Health = MathHelper.Clamp(Giant.Health + Giant.HPRegen * Giant.MaxHealth * (float)gameTime.ElapsedGameTime.TotalSeconds, 0, Giant.MaxHealth);
			if (Giant.Health <= 0) {
				// Guarded by IsDying so the animation, camera moves, music prompt and handler
				// subscriptions happen once, not every frame health stays at zero.
				if (!giant.IsDying) {
					context = giant.Animation.Play("Dead", 0.3f, false, true);

					Game.MoveCamera(giant.Patch, SetCameraTargetZoom.CenterBetween, allowZoomOut: false);
					Game.EnableCameraControl(false);
					Game.EnableUserInput(false);
					Game.ShowLetterBox(true);
					Application.Instance.AudioManager.Music.GetPrompt("GameOver").Prompt();
					context.AnimationEnded += RemoveGiant;
					context.NamedEvent += OnNamedEvent;
				}
				giant.IsDying = true;
			}
		}
		private void OnNamedEvent (object sender, NamedEventArgs e) {
			if (e.Name == "Slowmo") {
				deathSlomo = true;
				// The "Slowmo" event enables the time-scale fade in Update and a four-second
				// grayscale effect.
				Game.ActionPump.PumpSingle(new EnablePostProcessAction(PostProcesser.Grayscale, true, TimeSpan.FromSeconds(4), GameplayActionBit.Game));
			} else if (e.Name == "EnvShake") {
				Game.ActionPump.PumpSingle(new CameraShakeAction(giant.Position, TimeSpan.FromSeconds(0.1), TimeSpan.FromSeconds(0.5), TimeSpan.FromSeconds(0.1), 1f));
			}
		}
		private void RemoveGiant (object sender, AnimationEndEventArgs e) {
			// Unsubscribes both handlers so the context no longer calls into this controller.
			context.AnimationEnded -= RemoveGiant;
			context.NamedEvent -= OnNamedEvent;
			giant.IsDead = true;
		}
		private void NotifyHealth (object sender, GiantHurtEventArgs eventArgs) {
			// Almost-dead wins over the plain hurt notice when a single hit crosses the threshold.
			if (eventArgs.OldHealth >= AlmostDeadHP && eventArgs.NewHealth < AlmostDeadHP) {
				var text = L.Get(LK.GiantAlmostDead, Giant.Name);
				Game.Notify(NotificationType.AlmostDeadGiant, ()=>giant.Patch, text, text);
			} else if (eventArgs.NewHealth < eventArgs.OldHealth && lastHurtTime + TimeSpan.FromSeconds(15) < Planet.GameTime) {
				var text = L.Get(LK.GiantHurt, Giant.Name);
				Game.Notify(NotificationType.GiantHurt, ()=>giant.Patch, text, text);
			}
			// Every drop resets the timer, notified or not, so hits arriving less than 15 s apart
			// keep the hurt notice silent.
			if (eventArgs.NewHealth < eventArgs.OldHealth) lastHurtTime = Planet.GameTime;
		}
		private void AdvanceCooldowns (float elapsedTime) {
			foreach (var ability in giant.Abilities) {
				// Locked abilities (level below 1) neither charge nor reset.
				if (ability.Level < 1) continue;
				if (ability.NumCharges > 0) {
					// While a charge is held, the timer is held at zero, so recharging only starts
					// after the charge is spent.
					ability.CurrentCooldownTime = 0;
					continue;
				}
				var levelSettings = ability.Description.AbilityFactory.Settings.GetLevel(giant, ability.Description.Ability);

				// Recomputed each frame, e.g. 20 s base with reduction 0.25 in speed mode gives 20
				// * 0.75 * 0.5 = 7.5 s.
				ability.CooldownTime = levelSettings.CooldownTime * (1-(float)giant.CooldownReduction) * (giant.Planet.Settings.SpeedMode?0.5f:1f);

				ability.CurrentCooldownTime += elapsedTime;
				// The NumCharges == 0 test ends the loop after one charge, and time beyond the
				// cooldown is dropped rather than carried.
				while (ability.CurrentCooldownTime >= ability.CooldownTime && ability.NumCharges == 0) {
					ability.NumCharges += 1;
					ability.CurrentCooldownTime = 0;
				}
			}
		}
		#endregion
		#endregion

		#region Fields
		private readonly Giant giant;
		private readonly Planet planet;

		private Reus.Model.Giants.AnimationContext context;

		private TimeSpan lastHurtTime = TimeSpan.Zero;
		private bool deathSlomo;

		private float startTimeScale = -1;
		private float targetTimeScale = 0.25f;
		private double timeScaleFadeTime = 3;

		private TimeSpan dyingTimer;

		IState newState;
		#endregion
	}
}
