/*
 * A hint that holds only a description, which subclasses can set.
 */
namespace Reus.Model.MissionBoard
{
    using global::Game.Settings.Grammar;

    public class Hint
    {
        public string Description { get; protected set; }
        public Hint()
        {

        }
    }
}
