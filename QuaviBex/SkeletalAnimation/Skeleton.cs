/*
 * Groups a named skeleton's joints, sprites, effects and animations. The constructor is internal
 * and the setters are private or internal, so instances and their four collections are created
 * inside the library. The collections start empty.
 */
using Microsoft.Xna.Framework;
using QuaviBex.Animation;


namespace QuaviBex.SkeletalAnimation
{
    /// <summary>
    /// Defines a skeleton and its animations.
    /// </summary>
    public class Skeleton : INamedObject
    {
        public string Name { get; internal set; }

        public SkeletonJoints Joints { get; private set; }
        public SkeletonSprites Sprites { get; private set; }
        public SkeletonEffects Effects { get; private set; }
        public SkeletonAnimationCollection Animations { get; private set; }
       
        internal Skeleton()
        {
            this.Joints = new SkeletonJoints();
            this.Sprites = new SkeletonSprites();
            this.Animations = new SkeletonAnimationCollection();
            this.Effects = new SkeletonEffects();
        }
    }
}
