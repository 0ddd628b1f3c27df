/*
 * Defines the post-process kinds and the GameplayActionBit flags, plus an action that switches one
 * post-process effect on or off with an optional transition time.
 */
using System;

namespace Reus.Actions
{
    public enum PostProcesser
    {
        Grayscale
    }

    /// <summary>
    /// Game, Menu and DialogBox are distinct bits (1, 2, 4) that combine with |. The other names
    /// are aliases; for example, Move and NonEssentials both equal Game.
    /// </summary>
    [Flags]
    public enum GameplayActionBit
    {
        Game = 1,
        Menu = 2,
        DialogBox = 4,
        GameplayAction = Game,
        PreGameplayAction = Menu,
        Move = Game,
        NonEssentials = Game
    }

    public class EnablePostProcessAction : IUserAction
    {
        public EnablePostProcessAction(PostProcesser postProcessor, bool enable, TimeSpan? transitionTime, GameplayActionBit actionBit)
        {
            ActionBit = actionBit;
            PostProcessor = postProcessor;
            Enable = enable;
            // A null TransitionTime means no duration was given.
            TransitionTime = transitionTime;
        }

        public PostProcesser PostProcessor { get; private set; }

        public bool Enable { get; private set; }

        public TimeSpan? TransitionTime { get; private set; }

        public GameplayActionBit ActionBit { get; private set; }
    }
}
