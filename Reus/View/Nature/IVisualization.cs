/*
 * Named visualization with a Chance value that adds visuals to a game object.
 */
using QuaviBex;
using QuaviBex.Game;
using Reus.Model;

namespace Reus.View.Nature
{
    public interface IVisualization : INamedObject
    {
        float Chance { get; }

        void AddVisualization(GameObject gameObject);
    }
}
