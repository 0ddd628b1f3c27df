namespace QuaviBex.Animation
{
  /// <summary>
  /// An ordered list of instances sharing one Property; Update advances them through the manager,
  /// and Apply writes their final state.
  /// </summary>
  interface IAnimationCompositionChain : System.Collections.Generic.IList<AnimationInstance>
  {
    /// <summary>
    /// Gets a value indicating whether the chain is valid.
    /// </summary>
    bool IsValid { get; }

    /// <summary>
    /// Gets the animatable property targeted by the animations in the chain.
    /// </summary>
    IAnimatableProperty Property { get; }

    /// <summary>
    /// Updates the animations in the chain.
    /// </summary>
    /// <param name="manager">The animation manager.</param>
    void Update(AnimationManager manager);

    /// <summary>
    /// Applies the final state of the animations in the chain.
    /// </summary>
    void Apply();
  }
}
