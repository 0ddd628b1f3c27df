/*
 * Defines notification kinds and an action carrying a kind, text, description and a deferred
 * getter for the originating patch.
 */
using System;

using Reus.Model;

namespace Reus.Actions
{
    public enum NotificationType
    {
        NewCivilization,
        ChallengeFailed,
        ChallengeStarted,
        ChallengeCompleted,
        GiantHurt,
        GiantFatallyHurt,
        CivilizationPanics,
        WarStarted,
        Punished,
        CityDestroyed,
        NewGiantHunter,
        CivilizationCommand,
        /// <summary>
        /// Every name from here on aliases an earlier value; for example, good, NewCity and
        /// NewCivilization all equal 0. A switch therefore cannot list them as separate cases.
        /// </summary>
        NewCity = NewCivilization,
        good = NewCivilization,
        CityChallenge = ChallengeStarted,
        CityChallengeFailed = ChallengeFailed,
        CityChallengeCompleted = ChallengeCompleted,
        GiantHurtFatally = GiantFatallyHurt,
        AlmostDeadGiant = GiantFatallyHurt,
        CityPanic = CivilizationPanics,
        warAttack = WarStarted,
        CityPunished = Punished,
        VillageDestroyed = CityDestroyed,
        bad = CityDestroyed
    }

    public class Notification : IUserAction
    {
        public NotificationType NotificationType { get; private set;}
        public string Text { get; private set; }
        public string Description {get;private set;}
        /// <summary>
        /// The getter runs whenever a reader invokes it, not when the notification is built.
        /// </summary>
        public Func<Patch> Origin { get; private set;}

        public Notification(NotificationType type, Func<Patch> patchGetter, string text, string description)
        {
            Text = text;
            NotificationType = type;
            Description = description;
            Origin = patchGetter;
        }

        /// <summary>
        /// Wraps a fixed patch in a lambda so both constructors store the same Func form; a null
        /// patch yields a getter that returns null.
        /// </summary>
        public Notification(NotificationType type, Patch origin, string text, string description)
            : this(type, () => origin, text, description)
        {
        }
    }
}
