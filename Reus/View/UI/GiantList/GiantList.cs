/*
 * A column of giant portraits anchored bottom-left, one per giant on the planet, kept in sync with
 * the planet's giant collection. Portraits near the mouse pointer grow, and on every update their
 * sizes and positions ease toward those targets. Number keys starting at 1 select giants, and
 * pressing the same key twice within 500 ms of game time flags the selection as repeated. Each
 * portrait's Selected event is re-raised as this control's Selected event. The portraits list and
 * Children receive the same portraits in the same order.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Reus.Model;
using Reus.Model.Giants;
using QuaviBex.Game;
using QuaviBex.Extensions;
using QuaviBex.UI;
using QuaviBex.UI.Controls;

namespace Reus.View.UI.GiantList
{
	public class GiantList : UIControl
	{
		/// <summary>
		/// Portraits rest at 64 px and grow by up to 32 px near the pointer. ScaleDistance is the
		/// falloff width in pixels over which growth fades to nothing.
		/// </summary>
		const int DefaultSize = 64;
		const int DefaultScaledSize = 96;
		const int DefaultSpacing = 4;
		const int ScaleDistance = 4;

		TimeSpan currentGameTime;
		TimeSpan lastKeyPressTime;
		/// <summary>
		/// -1 means no earlier key press, so the first press can never count as a repeat.
		/// </summary>
		int lastKeySelection = -1;

		Planet planet;
		Vector2 localMousePosition;

		System.Collections.Generic.List<GiantPortrait> portraits = new System.Collections.Generic.List<GiantPortrait>();

		/// <summary>
		/// Event triggered when the selection changed
		/// </summary>
		public event EventHandler<GiantSelectedEventArgs> Selected;

		/// <summary>
		/// Initializes a new instance of the <see cref="GiantList"/> class.
		/// </summary>
		public GiantList(Planet planet)
		{
			this.planet = planet;
			Style = "GiantList";
			HorizontalAlignment = HorizontalAlignment.Left;
			VerticalAlignment = VerticalAlignment.Bottom;
			MinWidth = 100;
		}

		protected override void OnLoad()
		{
			// setup all giant buttons here
			planet.Giants.Foreach(AddGiantPortrait);
			planet.Giants.CollectionChanged += OnGiantCollectionChanged;

			base.OnLoad();
		}

		void OnGiantCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			if (e.OldItems != null)
			{
				e.OldItems.Cast<Giant>().Foreach(RemoveGiantPortrait);
			}

			if (e.NewItems != null)
			{
				e.NewItems.Cast<Giant>().Foreach(AddGiantPortrait);
			}
		}

		void RemoveGiantPortrait(Giant obj)
		{
			GiantPortrait portrait = portraits.Find(p => p.Model == obj);
			portrait.Selected -= OnSelected;

			Children.Remove(portrait);
			portraits.Remove(portrait);

			// Hotkeys are renumbered from 1 by list position, so removing a giant shifts every
			// later hotkey down by one.
			UpdateGiantHotKeys();
		}

		void AddGiantPortrait(Giant giant)
		{
			GiantPortrait portrait = new GiantPortrait(giant);

			// attach events
			portrait.Selected += OnSelected;

			// add to control collection
			Children.Add(portrait);
            portraits.Add(portrait);
            InvalidateMeasure();

			UpdateGiantHotKeys();
		}


		void UpdateGiantHotKeys()
		{
			for (int i = 0; i < portraits.Count; i++)
			{
				portraits[i].HotKey = (i + 1).ToString(System.Globalization.CultureInfo.InvariantCulture);
			}
		}

		void OnSelected(object sender, GiantSelectedEventArgs e)
		{
			if (Selected != null)
			{
				Selected(this, e);
			}
		}



		protected override void OnMouseMoved(Vector2 screenLocation, Vector2 localLocation)
		{
			localMousePosition = localLocation;
			
			base.OnMouseMoved(screenLocation, localLocation);
		}

		protected override void OnMouseLeft()
		{
			// The pointer is treated as sitting at the right edge, half-way down. When the width
			// is at least 100, xScale becomes 0 and every portrait shrinks back to its default
			// size.
			localMousePosition = new Vector2(ActualWidth, ActualHeight * 0.5f);
			
			base.OnMouseLeft();
		}

		protected override void OnArrange(Vector2 position, Vector2 size)
		{
			// Arrange passes immediate = true, so portraits snap to their targets. OnUpdate eases
			// toward them instead.
			ScaleAndPosition(position, size, true, TimeSpan.Zero);
		}


		protected override void OnUpdate(GameTime gameTime)
		{
			ScaleAndPosition(
				new Vector2(ActualX, ActualY),
				new Vector2(ActualWidth, ActualHeight),
				false,
				gameTime.ElapsedGameTime);

			currentGameTime = gameTime.TotalGameTime;

			base.OnUpdate(gameTime);
		}

		protected override Vector2 OnMeasure(Vector2 availableSize)
		{
			// Width is fixed at 100. Height is 64 per portrait, plus 32 of margin, plus 4 between
			// each pair: three giants give 192 + 32 + 8 = 232.
			Vector2 desiredSize = new Vector2(100, DefaultSize* Children.Count + (2 * 16) + (Children.Count-1) * DefaultSpacing);




			foreach (var child in portraits)
			{
				child.Measure(availableSize);
			}

			return desiredSize;
		}
		
		private void ScaleAndPosition(Vector2 position, Vector2 size, bool immediate, TimeSpan deltaTime)
		{
			if (portraits.Count == 0)
			{
				return;
			}
			var sizes = new float[portraits.Count];
			var offsets = new float[portraits.Count];

			float totalSpace = Children.Count * DefaultSize + (Children.Count-1) * DefaultSpacing;
			for (int i = 0; i < portraits.Count; i++)
			{
				// This is the resting center of slot i, counted upward from the bottom edge less
				// the 32 px margin.
				float distance = ((position.Y + size.Y - (2 * 16)) - ((i + 0.5f) * (DefaultSize)) - (i * DefaultSpacing));
				float distanceDiff = Math.Abs(distance - localMousePosition.Y);

				// A portrait gets full growth while the pointer is within 32 px of the slot
				// center. Growth falls to zero at 36 px: a 34 px gap gives (34 − 32) / 4 = 0.5.
				float distanceScale = 1 - MathHelper.Clamp((distanceDiff - 32) / ScaleDistance, 0.0f, 1.0f);

				// Full growth needs the pointer within 96 px of the left edge; beyond 100 px there
				// is none. With both scales at 1, the size is 96, and at 0.5 it is 80.
				float xScale = (1 - MathHelper.Clamp((localMousePosition.X - DefaultScaledSize) / ScaleDistance, 0.0f, 1.0f));

				float scale = xScale * distanceScale;
				scale = (float)Math.Pow(scale, 1.0);


				float newSize = DefaultSize + 32 * scale;
				newSize = Math.Max(newSize, portraits[i].MinWidth);
				sizes[i] = newSize;
				// Offsets stack from the bottom: each slot starts after the previous slot's size
				// plus the spacing.
				offsets[i] = (i == 0) ? 0 : (offsets[i - 1] + sizes[i - 1] + DefaultSpacing);
			}

			// Half of the extra height from growth is added to every slot's position. This shifts
			// the stack down, so the growth spreads both above and below the resting column rather
			// than only upward.
			float newSpace = offsets[Children.Count - 1] + sizes[Children.Count - 1];
			// lerp is the share of the old value kept this frame. At 1/60 s it is about 0.825,
			// moving each portrait roughly 17% of the way toward its target. After one second
			// about 0.001% of the gap remains.
			float lerp = (immediate) ? (0) : ((float)Math.Pow(0.00001, deltaTime.TotalSeconds));
			for (int i = 0; i < portraits.Count; i++)
			{
				// Slot 0 is the bottom slot, filled with the last portrait, so the first portrait
				// (hotkey 1) ends up at the top.
				var reversedPortrait = portraits[portraits.Count - (i + 1)];

				Vector2 size2 = new Vector2(reversedPortrait.ActualWidth, reversedPortrait.ActualHeight) * lerp + new Vector2(sizes[i]) * (1 - lerp);

				Vector2 position2 = new Vector2(reversedPortrait.ActualX, reversedPortrait.ActualY);

				Vector2 lerpedPosition = position2 * lerp + new Vector2(
					position.X,
					position.Y + size.Y - (2 * 16) + (newSpace - totalSpace) * 0.5f - offsets[i] - sizes[i])
					* (1 - lerp);

				UIControl.Arrange(reversedPortrait, lerpedPosition, size2);
			}
		}

		protected override bool OnKeyPressed(Keys key, bool repetition)
		{
			// Keys from D1 up to one per giant are handled, and auto-repeats are ignored. The
			// selection indexes planet.Giants directly rather than the portrait list.
			if (key >= Keys.D1 && key < Keys.D1 + planet.Giants.Count && !repetition)
			{
				int selection = key - Keys.D1;
				// The time comparison uses the game time captured in the most recent OnUpdate.
				bool twice = (lastKeySelection == selection && lastKeyPressTime + TimeSpan.FromMilliseconds(500) >= currentGameTime);

				OnSelected(this, new GiantSelectedEventArgs(planet.Giants[selection], twice));

				lastKeySelection = selection;
				lastKeyPressTime = currentGameTime;
			}

			return base.OnKeyPressed(key, repetition);
		}
	}
}
