/*
 * Flag bits for asset kinds; Living is Flora and Animals together, and All adds Mines.
 */
using System;

namespace Reus.Model
{
    [Flags]
    public enum NatureAssetType
    {
        Flora = 0x1,
        Animals = 0x2,
        Mines = 0x4,
        Living = Flora | Animals,
        All = Flora | Animals | Mines,
    }
}
