using Microsoft.Xna.Framework.Content;
using QuaviBex.Animation;

namespace Reus.Settings.View
{
    /// <summary>
    /// A component that plays another animation's sprites, or loops and ends otherwise.
    /// </summary>
    public class SpecialCase
    {
        public GuyAnimationComponent Component { get; set; }

        [ContentSerializer(Optional = true)]
        public string OtherName { get; set; }

        public LoopBehavior LoopBehavior { get; set; }

        public EndBehavior EndBehavior { get; set; }
    }
}
