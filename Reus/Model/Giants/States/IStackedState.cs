/*
 * A state that carries a SubTask, which is itself a state.
 */
using QuaviBex;

namespace Reus.Model.Giants.States
{
    public interface IStackedState : IState, INamedObject
    {
        IState SubTask { get; }
    }
}
