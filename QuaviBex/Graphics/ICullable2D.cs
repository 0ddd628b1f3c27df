/*
 * Declares camera-based culling callbacks and a flag for whether the object is in view.
 */
namespace QuaviBex.Graphics
{
    public interface ICullable2D
    {
        bool InViewFrustrum { get; }

        void PreCull(ISceneCamera2D camera);
        void CullAndLod(ISceneCamera2D camera);
    }
}
