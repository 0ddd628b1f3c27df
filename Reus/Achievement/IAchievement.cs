/*
 * Achievement contract with a name, a settable flag, an unlock time and progress reporting; the
 * generic form retypes Name as T.
 */
using System;

namespace Reus.Achievement
{
    public interface IAchievement
    {
        string Name { get; }
        bool IsSet { get; set; }
        DateTime UnlockedTime { get; }
        void IndicateProgress(int current, int maximum);
    }

    public interface IAchievement<T>: IAchievement
    {
        new T Name { get; }
    }
}
