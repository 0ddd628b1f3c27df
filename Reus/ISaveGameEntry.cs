/*
 * Named save entry that exposes its stats, its date and its serialized game Token.
 */
using System;
using Reus.IO;
using QuaviBex;

namespace Reus
{
    interface ISaveGameEntry: INamedObject
    {
        SaveGameStats Stats { get; }
        Token Open();
        DateTime Date { get; }
    }
}
