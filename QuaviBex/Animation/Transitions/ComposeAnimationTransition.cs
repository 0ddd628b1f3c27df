/*
 * When initialized, this transition adds its animation instance in compose mode and removes itself
 * from the manager straight away.
 */
namespace QuaviBex.Animation.Transitions
{
    public class ComposeAnimationTransition : AnimationTransition
    {

        protected override void OnInitialize(AnimationManager animationManager)
        {
            animationManager.AddAnimationInstance(AnimationInstance, AnimationTransitionMode.Compose);
            animationManager.RemoveAnimationTransition(this);
        }
    }
}
