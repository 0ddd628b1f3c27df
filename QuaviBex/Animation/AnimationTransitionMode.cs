namespace QuaviBex.Animation
{
  /// <summary>
  /// Chooses what happens when a new animation targets an already animated property.
  /// </summary>
  enum AnimationTransitionMode
  {
    /// <summary>
    /// Snapshot new animations value with overriden value and replace the older animation.
    /// </summary>
    SnapshotAndReplace,

    /// <summary>
    /// Replace the running animation.
    /// </summary>
    Replace,

    /// <summary>
    /// Compose the new animation at the end of the chain.
    /// </summary>
    Compose
  }
}
