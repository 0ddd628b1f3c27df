using Reus.Model.Requirements;

namespace Reus.Model.Giants.Thought
{
    /// <summary>
    /// The giant could not place an asset; Reasons says why, the main reason first.
    /// </summary>
    public class UnableToPlaceFloraThought : IThought
    {
        public UnableToPlaceFloraThought(params FailureReason[] reasons)
        {
            Reasons = reasons;
        }

        public FailureReason[] Reasons { get; private set; }
    }
}
