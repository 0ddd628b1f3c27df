using System;

using Reus.Actions;
using Reus.Controller;
using Reus.MainMenu;
using Reus.Model;

using QuaviBex.Animation.Easing;
using QuaviBex.Audio;
using QuaviBex.Coroutines;

namespace Reus
{
    internal class Game
    {
        internal static UserActionPump ActionPump { get; set; }

        public static PlanetController Controller { get; internal set; }
        public static Application Application { get; internal set; }

        /// <summary>
        /// Pushes a dialog box action to the queue
        /// </summary>
        /// <param name="text">the text to show in the dialog box</param>
        /// <param name="isModal">whether the dialog box is modal</param>
        /// <param name="buttons">the buttons to show in the dialog box</param>
        /// <returns>the dialog box result of the user action</returns>
        public static IFuture<DialogBoxResult> Show(string text, bool isModal, DialogBoxButtons buttons)
        {
            return Show(text, isModal, buttons, null, DialogBoxImagePosition.Left);
        }

        /// <summary>
        /// Pushes a dialog box action to the queue
        /// </summary>
        /// <param name="text">the text to show in the dialog box</param>
        /// <param name="isModal">whether the dialog box is modal</param>
        /// <param name="buttons">the buttons to show in the dialog box</param>
        /// <param name="image">the image to show in the dialog box - null shows no image</param>
        /// <param name="imagePosition">where to place the image</param>
        /// <returns>the dialog box result of the user action</returns>
        public static IFuture<DialogBoxResult> Show(string text, bool isModal, DialogBoxButtons buttons, string image, DialogBoxImagePosition imagePosition = DialogBoxImagePosition.Top)
        {
            var action = new DialogBoxAction(text, isModal, buttons, image, imagePosition);
            ActionPump.Queue(action);
            return action.Result;
        }

        /// <summary>
        /// The Notify and Message overloads silently do nothing while ActionPump is null, unlike
        /// the other methods here.
        /// </summary>
        public static void Notify(NotificationType type, Patch origin, string text, string description)
        {
            if (ActionPump != null)
            {
                ActionPump.Queue(new Notification(type, origin, text, description));
            }
        }

        /// <summary>
        /// The origin is given as a function so the patch can be chosen when the notification is
        /// handled rather than when it is queued.
        /// </summary>
        public static void Notify(NotificationType type, Func<Patch> origin, string text, string description)
        {
            if (ActionPump != null)
            {
                ActionPump.Queue(new Notification(type, origin, text, description));
            }
        }

        public static void Notify(NotificationType type, string text, string description)
        {
            if (ActionPump != null)
            {
                // The cast picks the Patch constructor; a bare null would be ambiguous between the
                // Patch and Func<Patch> overloads.
                ActionPump.Queue(new Notification(type, (Patch)null, text, description));
            }
        }

        public static void Message(string format, params object[] args)
        {
            if (ActionPump != null)
            {
                ActionPump.Queue(new Message(format, args));
            }
        }



        /// <summary>
        /// The camera move only runs when the pump reaches it; the returned future completes with
        /// the result afterwards. ActionPump must not be null.
        /// </summary>
        public static IFuture<SetCameraTargetResult> MoveCamera(
            Patch target,
            SetCameraTargetZoom zoomTarget = SetCameraTargetZoom.Zoom50,
            bool allowZoomOut = false,
            TimeSpan? duration = null,
            IEasingFunction easingFunction = null)
        {
            var action = new SetCameraTargetAction(target, zoomTarget, allowZoomOut, duration, easingFunction);
            ActionPump.Queue(action);
            return action.Result;
        }

        public static void CameraShake(
            float position,
            TimeSpan fadeInTime,
            TimeSpan duration,
            TimeSpan fadeOutTime,
            float intensity)
        {
            var action = new CameraShakeAction(
                position,
                fadeInTime,
                duration,
                fadeOutTime,
                intensity);

            ActionPump.Queue(action);
        }

        /// <summary>
        /// By default it affects both pre-gameplay and gameplay actions; pass a single bit to
        /// change only one of them.
        /// </summary>
        public static void EnableCameraControl(bool enable = true, GameplayActionBit which = GameplayActionBit.PreGameplayAction | GameplayActionBit.GameplayAction)
        {
            var action = new EnableCameraControlAction(enable, which);
            ActionPump.Queue(action);
        }

        public static void EnableUserInput(bool enable = true, GameplayActionBit which = GameplayActionBit.PreGameplayAction | GameplayActionBit.GameplayAction)
        {
            var action = new EnableUserInputAction(enable, which);
            ActionPump.Queue(action);
        }

        public static void ShowLetterBox(bool show, TimeSpan? duration = null, GameplayActionBit giantAbilityDisabled = GameplayActionBit.PreGameplayAction | GameplayActionBit.GameplayAction)
        {
            ActionPump.Queue(new LetterBoxAction(show, duration, giantAbilityDisabled));
        }

        public static void EnableGlobalUI(bool enable = true)
        {
           ActionPump.Queue(new EnableGlobalUIAction(enable));
        }

        public static void EnableDatalayer(bool enable = true)
        {
            ActionPump.Queue(new EnableDatalayerAction(enable));
        }

        /// <summary>
        /// Goes to Application directly instead of through the action queue, so actions still
        /// queued do not run first.
        /// </summary>
        public static void Restart()
        {
            Application.RestartGame();
        }

        public static void ReturnToMainMenu(MainMenuComponent.Menus menu)
        {
            Application.ReturnToMainMenu(menu);
        }
    }
}
