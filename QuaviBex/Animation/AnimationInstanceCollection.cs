namespace QuaviBex.Animation
{
    /// <summary>
    /// Represents a collection of <see cref="AnimationInstance"/> objects that may have 
    /// a parent <see cref="AnimationInstance"/>.
    /// </summary>
    public class AnimationInstanceCollection : QuaviBex.Collections.ChildCollection<AnimationInstance, AnimationInstance>
    {
        /// <summary>
        /// Initialized a new instance of the <see cref="AnimationInstanceCollection"/> class.
        /// </summary>
        /// <param name="parent">A <see cref="AnimationInstance"/> to set as the parent of the new instance.</param>
        public AnimationInstanceCollection(AnimationInstance parent) : base(parent)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AnimationInstanceCollection"/> class.
        /// </summary>
        /// <param name="parent">A <see cref="AnimationInstance"/> to set as the parent of the new instance.</param>
        /// <param name="capacity">The number of element that the new instance can initially store.</param>
        public AnimationInstanceCollection(AnimationInstance parent, int capacity) : base(parent, capacity)
        {
        }

        /// <summary>
        /// Keeps the parent link on the child's own Parent property, so GetParent reads back
        /// exactly what this stores.
        /// </summary>
        protected override void SetParent(AnimationInstance child, AnimationInstance parent)
        {
            child.Parent = parent;
        }

        protected override AnimationInstance GetParent(AnimationInstance child)
        {
            return child.Parent;
        }
    }
}
