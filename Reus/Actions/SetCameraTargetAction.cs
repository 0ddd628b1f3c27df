/*
 * Describes a camera move toward a patch with zoom, timing and easing options, along with enums
 * for zoom levels and the outcome. Each action builds its own Future for the outcome and exposes
 * it as Result, so the code that carries out the move and the code that queued it share one
 * object.
 */
using System;
using Reus.Model;
using QuaviBex.Coroutines;
using QuaviBex.Animation.Easing;

namespace Reus.Actions
{
    public enum SetCameraTargetZoom
    {
        /// <summary>
        /// Only the first five names are distinct values; all later ones are aliases. For example,
        /// City, Close and Spell all equal MaxZoom, and CenterBetween equals Ignore.
        /// </summary>
        Overview,
        MinZoom,
        MaxZoom,
        HalfZoom,
        Ignore,
        PlanetOverview = Overview,
        PlanetLevel = MinZoom,
        Far = MinZoom,
        FullZoom = MaxZoom,
        Close = MaxZoom,
        CloseUp = MaxZoom,
        CloseTo = MaxZoom,
        CloserWorld = MaxZoom,
        ZoomedClose = MaxZoom,
        HighZoom = MaxZoom,
        Detail = MaxZoom,
        City = MaxZoom,
        Action = MaxZoom,
        Spell = MaxZoom,
        Half = HalfZoom,
        Zoom50 = HalfZoom,
        Medium = HalfZoom,
        Zoomed = HalfZoom,
        Towards = HalfZoom,
        GameZoomDefaultIn = HalfZoom,
        ZoomUnchanged = Ignore,
        NoZoom = Ignore,
        CenterBetween = Ignore
    }

    public enum SetCameraTargetResult
    {
        /// <summary>
        /// TargetReached, TargetAbandoned and TargetReplaced alias these three values in order.
        /// </summary>
        Finished,
        UserInterrupted,
        CodeInterrupted,
        TargetReached = Finished,
        TargetAbandoned = UserInterrupted,
        TargetReplaced = CodeInterrupted
    }

    public class SetCameraTargetAction : IUserAction
    {
        /// <summary>
        /// The defaults keep the zoom via Ignore, forbid zooming out, and leave duration and easing
        /// null, meaning neither was specified.
        /// </summary>
        public SetCameraTargetAction(Patch target, SetCameraTargetZoom zoomLevel = SetCameraTargetZoom.Ignore, bool allowZoomOut = false,
            TimeSpan? duration = null,
            IEasingFunction easingFunction = null,
            bool fromUI = false)
        {
            Duration = duration;
            EasingFunction = easingFunction;
            Target = target;
            ZoomLevel = zoomLevel;
            AllowZoomOut = allowZoomOut;
            // A new Future per action, so two requests never share a result.
            Result = new Future<SetCameraTargetResult>();
            FromUI = fromUI;
        }

        public Patch Target { get; private set; }
        public SetCameraTargetZoom ZoomLevel { get; private set; }
        public bool AllowZoomOut { get; private set; }
        public Future<SetCameraTargetResult> Result { get; private set; }
        public TimeSpan? Duration { get; private set; }
        public IEasingFunction EasingFunction { get; private set; }
        public bool FromUI { get; private set; }
    }
}
