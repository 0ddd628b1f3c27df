/*
 * Turns mouse and keyboard input into casts of a giant's active ability. The abstract base tracks
 * the mouse in screen space and treats a left release close to the press as a click. A click calls
 * the subclass's Perform and then raises AbilityPerformed. The base cancels on a right press, on
 * Escape, or when the ability stops being castable, and picks a cursor state from how effective
 * the ability would be. ItemAbilityPerformer highlights the item under the cursor on each move
 * and, on click, queues a DoAbilityAction for the item found at the click position.
 */
using System;
using System.Linq;
using Reus.View.Common;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Reus.Actions;
using Reus.Model;
using Reus.Model.Giants;
using Reus.Model.Giants.Abilities;
using Reus.Settings.Model;
using Reus.View.Giants;
using Reus.View.UI;

namespace Reus.View.Performers
{
    using IItemRepresentation = IItemRepresentation<Model.IItem>;

    internal abstract class ActiveAbilityPerformer : IAbilityPerformer
    {
        /// <summary>
        /// Perform implementations queue actions on this pump rather than running them directly.
        /// </summary>
        protected readonly UserActionPump actionPump;
        protected readonly GiantRepresentation giantRepresentation;
        protected readonly GiantAbility abilityDescription;

        /// <summary>
        /// Screen-space position from the latest OnMouseMove, used to tell clicks from drags.
        /// </summary>
        private Vector2 mouseLocation;
        private Vector2 leftMouseDownLocation;

        public event EventHandler<EventArgs> AbilityPerformed;
        public event EventHandler<EventArgs> AbilityCancelled;
        public event EventHandler<SelectionEventArgs<IItemRepresentation>> HoverItemChanged;

        public ActiveAbilityPerformer(UserActionPump actionPump, GiantRepresentation giantRepresentation, GiantAbility abilityDescription)
        {
            if (actionPump == null) throw new ArgumentNullException("actionPump");
            if (giantRepresentation == null) throw new ArgumentNullException("giantRepresentation");
            if (abilityDescription == null) throw new ArgumentNullException("abilityDescription");

            this.actionPump = actionPump;
            this.giantRepresentation = giantRepresentation;
            this.abilityDescription = abilityDescription;
        }

        private IItemRepresentation hoverItem;
        public IItemRepresentation HoverItem
        {
            get { return hoverItem; }
            protected set
            {
                if (hoverItem == value)
                    return;
                hoverItem = value;
                OnHoverItemChanged(new SelectionEventArgs<IItemRepresentation>(hoverItem));
            }
        }

        protected void OnHoverItemChanged(SelectionEventArgs<IItemRepresentation> e)
        {
            EventHandler<SelectionEventArgs<IItemRepresentation>> handler = HoverItemChanged;
            if (handler != null) handler(this, e);
        }

        protected virtual void Cancel()
        {
            OnCancelled();
        }

        protected virtual void OnPerformed()
        {
            EventHandler<EventArgs> evnt = AbilityPerformed;
            if (evnt != null) evnt(this, EventArgs.Empty);
        }

        protected virtual void OnCancelled()
        {
            EventHandler<EventArgs> evnt = AbilityCancelled;
            if (evnt != null) evnt(this, EventArgs.Empty);
        }

        public event EventHandler HoverPatchChanged;
        protected abstract void Perform(Vector2 worldPosition, float polePosition);

        public void OnLeftMouseDown(Vector2 worldLocation, float polePosition, bool isDoubleClick)
        {
            // Stores the last screen position seen by OnMouseMove, not the world location passed
            // in, so the drag test compares screen positions with each other.
            leftMouseDownLocation = mouseLocation;
        }

        public void OnLeftMouseUp(Vector2 worldLocation, float polePosition)
        {
            // A squared distance over 50, about 7 pixels, means the mouse moved between press and
            // release, so nothing is performed.
            if ((leftMouseDownLocation - mouseLocation).LengthSquared() > 50) return;
            Perform(worldLocation, polePosition);
            // Raised after Perform returns, whether or not Perform queued an action.
            OnPerformed();
        }

        public void OnRightMouseDown(Vector2 worldLocation, float polePosition)
        {
            // Calls OnCancelled directly, so an override of Cancel does not run for right clicks,
            // unlike Escape.
            OnCancelled();
        }

        public void OnRightMouseUp(Vector2 worldLocation, float polePosition)
        {
            
        }

        public virtual void OnMouseMove(Vector2 screenLocation, Vector2 worldLocation, float polePosition)
        {
            mouseLocation = screenLocation;
        }

        public virtual void OnBegin(Vector2 screenLocation, Vector2 worldLocation, float polePosition)
        {
        }

        public bool OnKeyPressed(Keys key)
        {
            // Returning true marks Escape as consumed; other keys are passed on.
            if (key == Keys.Escape)
            {
                Cancel();
                return true;
            }
            return false;
        }

        public void OnKeyReleased(Keys key)
        {
        }

        public virtual void Exit(IAbilityPerformer newPerformer)
        {
        }

        public bool AllowCameraControll { get { return true; } }
        public bool AllowAbilitySelection { get { return false; } }

        private Patch hoverPatch;
        public Patch HoverPatch
        {
            get { return hoverPatch; }
            protected set
            {
                if (hoverPatch == value) return;
                hoverPatch = value;

                EventHandler evnt = HoverPatchChanged;
                if (evnt != null) evnt(this, EventArgs.Empty);
            }
        }

        public void Update()
        {
            // Checked on every Update, so AbilityCancelled is raised again on each call for as
            // long as the ability stays uncastable.
            if (!abilityDescription.IsCastable)
                Cancel();
        }

        public CursorManager.CursorState CursorState
        {
            get
            {
                // Starts as Effective, so abilities outside the two cases below, and patch
                // abilities with no hovered patch, show the normal cursor.
                AbilityEffectiveness effectiveness = AbilityEffectiveness.Effective;
                if (abilityDescription.Description.IsPatchAbility && HoverPatch != null)
                    effectiveness = ((IActivePatchAbility)abilityDescription.Description.AbilityFactory).CalculateEffectiveness(giantRepresentation.Model, HoverPatch);
                else if (abilityDescription.Ability == Ability.PickupAmbassador)
                    effectiveness = ((PickupAmbassador)abilityDescription.Description.AbilityFactory).CalculateEffectiveness(giantRepresentation.Model);

                // NoEffect maps to the impossible cursor and Ineffective to the questionable one;
                // any other value falls back to normal.
                switch (effectiveness)
                {
                    case AbilityEffectiveness.NoEffect:
                        return CursorManager.CursorState.Impossible;
                    case AbilityEffectiveness.Ineffective:
                        return CursorManager.CursorState.Questionable;
                    case AbilityEffectiveness.Effective:
                        return CursorManager.CursorState.Normal;
                    default:
                        return CursorManager.CursorState.Normal;
                }
            }
        }
    }

    internal class ItemAbilityPerformer : ActiveAbilityPerformer
    {
        private readonly Pickers.ItemPicker itemPicker;
        
        IItemRepresentation highlightedItem;
        /// <summary>
        /// Keeps a single item highlighted: the previous one is turned off before the new one is
        /// turned on, and HoverItem is set to the same value.
        /// </summary>
        protected IItemRepresentation HighlightItem
        {
            get { return highlightedItem; }
            set
            {
                if (highlightedItem == value) return;

                if (highlightedItem != null) 
                    highlightedItem.Highlight(false);

                // Assigning HoverItem raises HoverItemChanged through the base setter.
                HoverItem = highlightedItem = value;

                if (highlightedItem != null) 
                    highlightedItem.Highlight(true);
            }
        }

        public ItemAbilityPerformer(UserActionPump actionPump, GiantRepresentation giantRepresentation, GiantAbility abilityDescription, Pickers.ItemPicker itemPicker)
            : base(actionPump, giantRepresentation, abilityDescription)
        {
            // Fails early for abilities that are not item abilities, because Perform casts the
            // factory to IItemAbility.
            if (!abilityDescription.Description.IsItemAbility)
                throw new ArgumentException("The passed ability must be an item ability.");
            this.itemPicker = itemPicker;
        }

        public override void OnMouseMove(Vector2 screenLocation, Vector2 worldLocation, float polePosition)
        {
            IItemRepresentation itemUnderCursor = GetItemAt(worldLocation);

            HighlightItem = itemUnderCursor;
            base.OnMouseMove(screenLocation, worldLocation, polePosition);
        }

        IItemRepresentation GetItemAt(Vector2 worldLocation)
        {
            // When items overlap, the first hit in the picker's order wins.
            return itemPicker.GetObjectsAt(worldLocation).FirstOrDefault();
        }


        public override void Exit(IAbilityPerformer newPerformer)
        {
            // Clearing the highlight on exit keeps the item from staying highlighted after another
            // performer takes over.
            HighlightItem = null;
            base.Exit(newPerformer);
        }

        protected override void Perform(Vector2 worldPosition, float polePosition)
        {
            // The item is picked again at the release position instead of reusing the highlighted
            // one; a click on empty space queues nothing.
            IItemRepresentation  item = GetItemAt(worldPosition);

            if (item == null) return;

            // The factory turns the giant and the clicked item's model into the ability state
            // carried by the action, together with the pole position.
            var action = new DoAbilityAction(giantRepresentation.Model, this.abilityDescription.Description, ((IItemAbility<IItem>)this.abilityDescription.Description.AbilityFactory).CreateState(giantRepresentation.Model, item.Model), polePosition);
            this.actionPump.Queue(action);
        }
    }
}
