/*
 * Handles mouse input while no special ability is active. Mouse moves and OnBegin update which
 * patch and item are hovered. Left clicks pick the first object under the cursor and raise giant
 * or patch selection events. Right clicks raise an ambassador event or queue a move for the
 * selected giant. The picker supplies the objects at a world location, the highlight manager shows
 * the hovered patch, and the last screen mouse position links a press to its release so that drags
 * are not treated as clicks.
 */
namespace Reus.View.Performers {
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Giants;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Input;
    using Pickers;
    using QuaviBex;
    using QuaviBex.Audio;
    using QuaviBex.Game;
    using QuaviBex.UI.Controls;
    using Model;
    using UI;
    using Reus.Actions;
    using QuaviBex.Font;
    using global::Reus.Settings.Model;
    using global::QuaviBex.Input;
    using Reus.View.Ambassadors;
    using Reus.View.Common;

    /// <summary>
    ///     Default performer. Used for camera  movemnet and tile selection
    /// </summary>
    internal class DefaultPerformer : IAbilityPerformer {
        private readonly PatchHighlightManager highlights;
        private readonly UIScreen screen;
        private AudioManager audioManager;

        /// <summary>
        /// Patch that currently carries the Hover highlight flag; its flag must be cleared on the
        /// manager before the reference is replaced or dropped.
        /// </summary>
        private Patch hoverPatch;

        /// <summary>
        /// Stored on every left press and checked on the matching release, so a double click never
        /// produces a selection.
        /// </summary>
        private bool isDoubleClick;

        private IItemRepresentation<Model.IPickupableItem> highlightedItem; 
        private IItemRepresentation<Model.IPickupableItem> hoverItem; 

        /// <summary>
        /// Screen position at the left press, copied from the last position recorded by
        /// HighlightStuff rather than from the press arguments.
        /// </summary>
        private Vector2 leftMouseDownLocation;
        private Vector2 mouseLocation;
        private UserActionPump actionPump;
        private IPicker<object> picker;
        /// <summary>
        /// Called on every right click and cursor query, so the selected giant is read live and may
        /// be null.
        /// </summary>
        private readonly Func<GiantRepresentation> selectedGiantSelector;
        private object selectedObject;

        public DefaultPerformer(UIScreen screen, IPicker<object> picker, UserActionPump actionPump, 
            Func<GiantRepresentation> getSelectedGiant, PatchHighlightManager highlights) {
            this.screen = screen;
            this.picker = picker;
            this.actionPump = actionPump;
            this.selectedGiantSelector = getSelectedGiant;
            this.highlights = highlights;

            this.audioManager = screen.Environment.Services.GetService<AudioManager>();
        }

        /// <summary>
        /// Hovered pickupable item as tracked by HighlightStuff; null when no such item is under
        /// the cursor.
        /// </summary>
        public IItemRepresentation<IItem> HoverItem {
            get {
                return this.hoverItem;
            }
        }

        #region Events

        /// <summary>
        /// Unlike the events declared below, this one starts with no handler, and OnGiantClicked
        /// checks for null before raising it.
        /// </summary>
        public event EventHandler<SelectionEventArgs<GiantRepresentation>>
            GiantClicked = null;

        protected void OnPatchClicked(SelectionEventArgs<Patch> e) {
            var handler = this.PatchClicked;
            if (handler != null) {
                handler(this, e);
            }
        }

        protected void OnGiantClicked(SelectionEventArgs<GiantRepresentation> e) {
            EventHandler<SelectionEventArgs<GiantRepresentation>> handler = this.GiantClicked;
            if (handler != null) {
                handler(this, e);
            }
        }

        private void OnAmbassadorClicked(SelectionEventArgs<GroundedAmbassadorRepresentation> e) {
            EventHandler<SelectionEventArgs<GroundedAmbassadorRepresentation>> handler = this.AmbassadorClicked;
            if (handler != null) {
                handler(this, e);
            }
        }

        private void OnHoverItemChanged(SelectionEventArgs<IItemRepresentation<IItem>> e) {
            var handler = this.HoverItemChanged;
            if (handler != null) {
                handler(this, e);
            }
        }


        public event EventHandler<SelectionEventArgs<Patch>> PatchClicked = delegate {};
        public event EventHandler HoverPatchChanged = delegate {};
        public event EventHandler<SelectionEventArgs<IItemRepresentation<IItem>>> HoverItemChanged = delegate {};
        public event EventHandler<SelectionEventArgs<GroundedAmbassadorRepresentation>> AmbassadorClicked = delegate { };

        #endregion

        /// <summary>
        ///     User clicked
        /// </summary>
        public virtual void OnLeftMouseDown(Vector2 worldLocation, float polePosition, bool isDoubleClick) {
            this.isDoubleClick = isDoubleClick;

            this.leftMouseDownLocation = this.mouseLocation;
        }

        public virtual void OnLeftMouseUp(Vector2 worldLocation, float polePosition) {
            if(this.isDoubleClick) {
                return;
            }

            // Both points are screen positions, so the click is ignored if the cursor moved more
            // than about 7 pixels; moving by (5,5) gives 50 and still counts as a click, while
            // (6,5) gives 61 and is treated as a drag.
            float sqLen = (this.leftMouseDownLocation - this.mouseLocation).LengthSquared();
            if(sqLen > 50) {
                return;
            }


            // Only the first object the picker returns decides what was clicked.
            var mouseOverItems = this.picker.GetObjectsAt(worldLocation);

            var item = mouseOverItems.FirstOrDefault();

            // A giant raises GiantClicked and then falls through, but none of the checks below
            // match it, so no patch event follows.
            if (item is GiantRepresentation) {
                OnGiantClicked(new SelectionEventArgs<GiantRepresentation>((GiantRepresentation)item));
            }

            if (item is GroundedAmbassadorRepresentation) {
                // Clicking a grounded ambassador counts as clicking the patch it stands on.
                this.OnPatchClicked(new SelectionEventArgs<Patch>(((GroundedAmbassadorRepresentation)item).Model.Patch));
                return;
            }


            if (item is Patch) {
                OnPatchClicked(new SelectionEventArgs<Patch>((Patch)item));
                return;
            }

            // Empty ground raises PatchClicked with a null selection; objects of any other type
            // raise nothing.
            if (item == null) {
                this.OnPatchClicked(new SelectionEventArgs<Patch>(null));
            }
        }

        public virtual void OnRightMouseDown(Vector2 worldLocation, float polePosition) {
            // Read before picking; it is used only if no ambassador is hit.
            GiantRepresentation giant = this.selectedGiantSelector();

            //list of items below the mouse cursor
            IEnumerable<object> mouseOverItems = this.picker.GetObjectsAt(worldLocation);

            // An ambassador takes priority, but only when it is the first object the picker
            // returns.
            var item = mouseOverItems.FirstOrDefault() as GroundedAmbassadorRepresentation;
            if(item != null) {
                OnAmbassadorClicked(new SelectionEventArgs<GroundedAmbassadorRepresentation>(item));
                return;
            }
           

            if(giant != null) {
                OnRightMouseDownWithGiant(giant, worldLocation, polePosition);
                return;
            }
        
        }

        public virtual void OnRightMouseDownWithGiant(GiantRepresentation giant, Vector2 worldLocation, float polePosition) {
            // Queues a move of the giant's model to the pole position of the click instead of
            // running it at once.
            actionPump.Queue(new GiantMoveAction(giant.Model, polePosition));
        }

        public virtual void OnRightMouseUp(Vector2 worldLocation, float polePosition) {}

        public virtual void OnMouseMove(Vector2 screenLocation, Vector2 worldLocation, float polePosition) {
            HighlightStuff(screenLocation, worldLocation);
        }

        public void OnBegin(Vector2 screenLocation, Vector2 worldLocation, float polePosition) {
            HighlightStuff(screenLocation, worldLocation);
        }

        private void HighlightStuff(Vector2 screenLocation, Vector2 worldLocation) {
            // Stores the screen position that OnLeftMouseDown later uses as the press point.
            this.mouseLocation = screenLocation;
            // Materialized once so that the picker is queried a single time for both the patch
            // search and the item search.
            var mouseOverItems = this.picker.GetObjectsAt(worldLocation).ToArray();

            var patchUnderMouse = mouseOverItems.OfType<Patch>().FirstOrDefault();
            // Flags and the event change only when the hovered patch changes, so repeated moves
            // over one patch do nothing.
            if(patchUnderMouse != this.hoverPatch) {
                if(this.hoverPatch != null) {
                    this.highlights.SetPatchFlag(this.hoverPatch, PatchHighlightFlag.Hover, false);
                }
                this.hoverPatch = patchUnderMouse;
                if(this.hoverPatch != null) {
                    this.highlights.SetPatchFlag(this.hoverPatch, PatchHighlightFlag.Hover, true);
                }
                this.HoverPatchChanged(this, EventArgs.Empty);
            }

            var itemUnderMouse = mouseOverItems.OfType<IItemRepresentation<IPickupableItem>>().FirstOrDefault();
            // Same swap pattern as for patches: unhighlight the old item, highlight the new one,
            // then report it, even when it is null.
            if(itemUnderMouse != this.hoverItem) {
                if(this.hoverItem != null) {
                    this.hoverItem.Highlight(false);
                }
                this.hoverItem = itemUnderMouse;
                if(this.hoverItem != null) {
                    this.hoverItem.Highlight(true);
                }

                this.OnHoverItemChanged(new SelectionEventArgs<IItemRepresentation<IItem>>(this.hoverItem));
            }
        }


        /// <summary>
        /// Always returns false and leaves the key to other handlers.
        /// </summary>
        public bool OnKeyPressed(Keys key) {
            return false;
        }

        public virtual void OnKeyReleased(Keys key) {
        }

        /// <summary>
        /// Removes this performer's hover highlight before another performer takes over; the
        /// hovered item is left as is.
        /// </summary>
        public void Exit(IAbilityPerformer newPerformer) {
            if(this.hoverPatch != null) {
                this.highlights.SetPatchFlag(this.hoverPatch, PatchHighlightFlag.Hover, false);
            }
            this.hoverPatch = null;
        }


        public bool AllowCameraControll {
            get { return true; }
        }

        public bool AllowAbilitySelection {
            get { return true; }
        }

        public Patch HoverPatch {
            get { return hoverPatch; }
            // Assigning here does not touch the Hover flags in the highlight manager.
            set { hoverPatch = value; }
        }

        public void Update() {
        }

        #region IAbilityPerformer Members

        public CursorManager.CursorState CursorState {
            get {
                GiantRepresentation giant = this.selectedGiantSelector();
                // Forbidden only when an ambassador item is hovered and a selected giant does not
                // accept ambassadors; in every other case the cursor is Default.
                if(this.hoverItem is IItemRepresentation<Model.Ambassador> && giant != null && (!giant.Model.AcceptsAmbassadors)) {
                    return CursorManager.CursorState.Forbidden;
                }
                return CursorManager.CursorState.Default;
            }
        }

        #endregion
    }
}
