/*
 * Lets a giant's active ability target a patch on the planet surface. Mouse movement and the begin
 * event map the pole position to a patch, then mark that patch and the ability's range with the
 * Hover flag. The code changes only the patches that entered or left the range. Perform pumps a
 * patch selection immediately through the view pump, then queues a DoAbilityAction on the main
 * pump. Exit clears every Hover flag this performer set, before the base class hands over to the
 * next performer.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Reus;
using Reus.Actions;
using Reus.Model;
using Reus.Model.Giants;
using Reus.Model.Giants.Abilities;
using Reus.View.Giants;
using QuaviBex.Game;

namespace Reus.View.Performers
{
    class PatchAbilityPerformer : ActiveAbilityPerformer
    {
        #region Fields

        /// <summary>
        /// This is the pump actions are PUMPED into when doing them to make sure they are done immediately. Use it wisely!
        /// </summary>
        private readonly UserActionPump viewActionPump;

        /// <summary>
        /// Planet whose Surface resolves pole positions to patches. The constructor rejects null
        /// for it.
        /// </summary>
        private readonly Planet model;

        /// <summary>
        /// Shared highlight store. This performer only sets and clears the Hover flag on it.
        /// </summary>
        private readonly PatchHighlightManager highlights;

        private readonly GameEnvironment environment;

        private GameObject patchSelection;

        /// <summary>
        /// The ability description's factory, cast in the constructor. It supplies the action state
        /// and, when it implements IActiveRangeAbility, the hover range. A factory of any other
        /// type makes the cast throw.
        /// </summary>
        private readonly IActivePatchAbility ability;
        #endregion


        #region Ctor

        /// <summary>
        /// Provides a standard performer for things that can be selected in patches.
        /// </summary>
        public PatchAbilityPerformer(
            UserActionPump actionPump,
            UserActionPump viewActionPump,
            Planet model,
            GiantRepresentation giantRepresentation,
            GiantAbility abilityDescription,
            PatchHighlightManager highlights
            )
            : base(actionPump, giantRepresentation, abilityDescription)
        {
            if ( model == null )
            {
                throw new ArgumentNullException("model");
            }
            this.viewActionPump = viewActionPump;
            this.model = model;
            this.highlights = highlights;
            this.environment = giantRepresentation.Environment;

            //upcast the ability to the proper ability (inactive ability performers should not exist)
            ability = (IActivePatchAbility) abilityDescription.Description.AbilityFactory;
        }

        #endregion

        #region Properties

        public GameEnvironment Environment
        {
            get { return environment; }
        }

        public Planet Model
        {
            get { return model; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Pumping the selection before queueing the action means the patch is already selected
        /// when the queued action runs. The action carries the giant model, the ability
        /// description, the state the ability builds for that patch, and the patch's
        /// RelativeCenterIndex.
        /// </summary>
        protected override void Perform( Vector2 worldPosition, float polePosition )
        {
            Patch selected = model.Surface.GetPatchAt(polePosition);
                
            this.viewActionPump.PumpSingle( new SelectPatchAction(selected) );

            DoAbilityAction action = new DoAbilityAction( giantRepresentation.Model,
                                                           abilityDescription.Description,
                                                           ability.CreateState( giantRepresentation.Model, selected ),
                                                           selected.RelativeCenterIndex
                                                         );
            this.actionPump.Queue(action);
        }

        public override void OnMouseMove( Vector2 screenLocation, Vector2 worldLocation, float polePosition )
        {
            HighlightPatch( polePosition );
            base.OnMouseMove( screenLocation, worldLocation, polePosition );
        }

        public override void OnBegin( Vector2 screenLocation, Vector2 worldLocation, float polePosition )
        {
            HighlightPatch( polePosition );
            base.OnBegin( screenLocation, worldLocation, polePosition );
        }

        /// <summary>
        /// Patches currently flagged Hover. It starts empty, so the first hover flags the whole new
        /// range.
        /// </summary>
        private Patch[] range = new Patch[0];

        private void HighlightPatch( float polePosition )
        {
            // Worked example: with 40 patches, a pole position of 0.26 gives 10.4, which truncates
            // to patch 10.
            Patch pointing = model.Surface[(int) ( polePosition * model.Surface.Count )];
            // Range work runs only when the pointed patch changes, so moving within one patch does
            // nothing.
            if ( HoverPatch == null || pointing != HoverPatch )
            {
                HoverPatch = pointing;

                Patch[] oldRange = range;
                var activeRange = ability as IActiveRangeAbility;
                if ( activeRange != null )
                {
                    range = activeRange.GetRange(giantRepresentation.Model, HoverPatch, 0).ToArray();
                }
                else
                {
                    range = Enumerable.Repeat(HoverPatch, 1).ToArray();
                }

                // Only the difference is touched. Example: old {3,4,5} and new {4,5,6} clear patch
                // 3 and set patch 6, while 4 and 5 keep their flag.
                foreach ( var patch in oldRange.Except( range ) )
                {
                    highlights.SetPatchFlag( patch, PatchHighlightFlag.Hover, false );
                }

                foreach ( var patch in range.Except( oldRange ) )
                {
                    highlights.SetPatchFlag( patch, PatchHighlightFlag.Hover, true );
                }
            }
        }

        /// <summary>
        /// Clears the Hover flag on every patch still in range, so highlights do not linger after
        /// the performer is swapped out.
        /// </summary>
        public override void Exit( IAbilityPerformer newPerformer )
        {
            foreach ( var patch in range )
            {
                highlights.SetPatchFlag( patch, PatchHighlightFlag.Hover, false );
            }
            base.Exit( newPerformer );
        }
        #endregion
    }
}
