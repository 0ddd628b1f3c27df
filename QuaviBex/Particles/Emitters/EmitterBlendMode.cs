/*
 * Lists three emitter blend choices: alpha, additive, or none.
 */
namespace QuaviBex.Particles.Emitters
{
    public enum EmitterBlendMode
    {
        Alpha,
        Add,
        None
    }
}
