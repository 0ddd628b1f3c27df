using System.Collections.Generic;

namespace QuaviBex.Linq
{
  /// <summary>
  /// Singly linked through Next; HasValue separates an empty node from one holding a value.
  /// </summary>
  interface IChain<T> : IEnumerable<T>
  {
    /// <summary>
    /// Gets the next chain.
    /// </summary>
    IChain<T> Next { get; }

    /// <summary>
    /// Gets a flag which indicates the chain has a node value.
    /// </summary>
    bool HasValue { get; }

    /// <summary>
    /// Gets the value of the chain.
    /// </summary>
    T Value { get; }

  }
}
