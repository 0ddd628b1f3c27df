/*
 * Base class for transitions tied to an AnimationInstance: the internal Initialize, Update and
 * Destroy entry points each pass the AnimationManager to a matching protected virtual hook, which
 * does nothing unless a subclass overrides it.
 */
namespace QuaviBex.Animation.Transitions
{
    public class AnimationTransition
    {
        protected internal AnimationInstance AnimationInstance { get; set; }

        internal void Initialize(AnimationManager animationManager)
        {
            OnInitialize(animationManager);
        }

        internal void Update(AnimationManager animationManager)
        {
            OnUpdate(animationManager);
        }

        internal void Destroy(AnimationManager animationManager)
        {
            OnDestroy(animationManager);
        }

        protected virtual void OnInitialize(AnimationManager animationManager)
        {
        }

        protected virtual void OnUpdate(AnimationManager animationManager)
        {
        }

        protected virtual void OnDestroy(AnimationManager animationManager)
        {
        }
    }
}
