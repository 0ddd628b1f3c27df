/*
 * A plain list of key frames of type T that adds no members.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Content;

namespace QuaviBex.Animation
{
    public class KeyFrameCollection<T> : List<IKeyFrame<T>>
    {

    }

}
