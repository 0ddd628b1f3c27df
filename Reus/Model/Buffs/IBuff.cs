/*
 * A serializable buff with start and end hooks, a settable start time, and an Update that returns
 * a bool.
 */
using System;
using Microsoft.Xna.Framework;
using Reus.IO;

namespace Reus.Model.Buffs
{
	public interface IBuff : Reus.IO.ISharedSerializableObject
    {
        void Start();
        void End();
        bool Update(GameTime gameTime);

        TimeSpan StartTime { get; set; }
	    Token Serialize();
	}
}
