/*
 * Defines an input mode that the view forwards mouse and keyboard events to. Mouse callbacks
 * receive both a world location and a pole position, and OnMouseMove and OnBegin also receive the
 * screen location. An implementation reports the patch and item under the cursor, raising an event
 * when either changes. It also states whether camera control and ability selection are allowed
 * while it is active and which cursor to show.
 */
using System;
using Reus.View.Common;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Reus.Actions;
using Reus.Model;
using Reus.View.Contours;
using Reus.View.UI;
using QuaviBex;
using QuaviBex.Font;
using QuaviBex.Graphics;
using QuaviBex.UI.Rendering;
using Reus.Model.Giants;
using QuaviBex.Game;

namespace Reus.View.Performers
{
	internal interface IAbilityPerformer
	{
        event EventHandler HoverPatchChanged;
        event EventHandler<SelectionEventArgs<Reus.View.Common.IItemRepresentation<Model.IItem>>> HoverItemChanged;
        
		void OnLeftMouseDown(Vector2 worldLocation, float polePosition, bool isDoubleClick);
		void OnLeftMouseUp(Vector2 worldLocation, float polePosition);

        
		void OnRightMouseDown(Vector2 worldLocation, float polePosition);
		void OnRightMouseUp(Vector2 worldLocation, float polePosition);

		void OnMouseMove(Vector2 screenLocation, Vector2 worldLocation, float polePosition);
		/// <summary>
		/// Gives a newly activated performer the current pointer position, so its hover state can
		/// be set before any mouse movement.
		/// </summary>
		void OnBegin(Vector2 screenLocation, Vector2 worldLocation, float polePosition);

		/// <summary>
		/// Returns a bool to the caller, unlike OnKeyReleased.
		/// </summary>
		bool OnKeyPressed(Keys key);
		void OnKeyReleased(Keys key);

		/// <summary>
		/// Receives the performer that replaces this one, so the exit can depend on what comes
		/// next.
		/// </summary>
		void Exit(IAbilityPerformer newPerformer);

		bool AllowCameraControll { get; }
        bool AllowAbilitySelection { get; }

		Reus.Model.Patch HoverPatch { get; }

		IItemRepresentation<IItem> HoverItem { get; }

		void Update();

		
		UI.CursorManager.CursorState CursorState { get; }
	}
}
