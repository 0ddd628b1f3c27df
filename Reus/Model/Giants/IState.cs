/*
 * A serializable giant state: Enter and Exit bracket it, Exit is told the next state, and Process
 * returns an IState; Deserialize restores it with its giant and planet.
 */
using QuaviBex;
using Reus.IO;

namespace Reus.Model.Giants
{
    public interface IState : INamedObject, ISharedSerializableObject
    {
        void Enter(Giant giant, System.TimeSpan totalGameTime);
        void Exit(Giant giant, System.TimeSpan totalGameTime, IState newState);
        IState Process(Giant giant, System.TimeSpan totalGameTime, System.TimeSpan elapsedGameTime);
        bool IsOverridable { get; }
        void Deserialize(Token token, Giant giant, Planet planet);
    }
}
