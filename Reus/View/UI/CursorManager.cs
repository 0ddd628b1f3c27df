using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using QuaviBex;
using Reus.Model;
using Reus.Settings.Model;
using Reus.Settings.View;
using Reus.View.Common;

namespace Reus.View.UI
{
	/// <summary>
	/// The mouse cursor during gameplay: its look follows the state the active performer reports.
	/// Also keeps the ability about to be used and the item under the cursor.
	/// </summary>
	public class CursorManager : IDisposable
	{
		public enum CursorState
		{
			Default,
			Normal,
			Questionable,
			Impossible,
			Forbidden
		}

		/// <summary>
		/// The pixel of the cursor textures that points.
		/// </summary>
		public static readonly Point CursorHotspot = new Point(6, 3);

		private readonly Dictionary<CursorState, MouseCursor> cursors = new Dictionary<CursorState, MouseCursor>();
		private CursorState state;

		public CursorManager(Microsoft.Xna.Framework.Game game, ContentManager content)
		{
			// With the plain mouse the system cursor stays whatever the state.
			if (Settings<VideoSettings>.Global.DisableFancyMouse)
				return;
			foreach (CursorState cursorState in Enum.GetValues(typeof(CursorState)))
			{
				var texture = content.Load<Texture2D>("Textures/Cursors/cursor_" + cursorState.ToString().ToLowerInvariant());
				this.cursors.Add(cursorState, CreateCursor(texture, CursorHotspot.X, CursorHotspot.Y));
			}
			Mouse.SetCursor(this.cursors[CursorState.Default]);
		}

		public static MouseCursor CreateCursor(Texture2D texture, int hotspotX, int hotspotY)
		{
			return MouseCursor.FromTexture2D(texture, hotspotX, hotspotY);
		}

		public Ability ActiveAbility { get; set; }

		public IItemRepresentation<IItem> HoveredItem { get; set; }

		public CursorState State
		{
			get { return this.state; }
			set
			{
				if (this.state == value)
					return;
				this.state = value;
				MouseCursor cursor;
				if (this.cursors.TryGetValue(value, out cursor))
					Mouse.SetCursor(cursor);
			}
		}

		public void Dispose()
		{
			if (this.cursors.Count > 0)
				Mouse.SetCursor(MouseCursor.Arrow);
			foreach (var cursor in this.cursors.Values)
				cursor.Dispose();
			this.cursors.Clear();
		}
	}
}
