/*
 * Manager contract for an enumerable set of achievements looked up by string name, with load
 * state, reset and an unlock event; the generic form adds lookup by T and filling from a
 * TokenList.
 */
using System;
using System.Collections.Generic;
using Reus.IO;

namespace Reus.Achievement
{
    interface IAchievementManager: IEnumerable<IAchievement>
    {
        bool IsLoaded { get; }
        IAchievement this[string name] { get; }
        event EventHandler Loaded;
        void Reset();
        event EventHandler<AchievementUnlockedEventArgs> AchievementUnlocked;
    }

    interface IAchievementManager<T>: IAchievementManager, IEnumerable<IAchievement<T>>
    {
        IAchievement<T> this[T name] { get; }
        void Deserialize(TokenList tokenList);
    }
}
