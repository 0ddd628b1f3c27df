/*
 * The two states of an attack behaviour: attacking or finished.
 */
namespace Reus.Model.Animals.Behaviors
{
    public enum AttakBehaviourState
    {
        Attacking,
        Finished
    }
}
