/*
 * Declares Begin and End callbacks that each receive the render manager.
 */
namespace QuaviBex.Graphics
{
    public interface ILayerListener
    {
        void Begin(RenderManager2D renderManager);
        void End(RenderManager2D renderManager);
    }
}
