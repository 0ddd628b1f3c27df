/*
 * Collects child renderables under one render entry and passes each camera pass on to them.
 * Children come in through Add, which returns the id that Remove later takes. On load the
 * composite registers itself with a CompositRenderableComponent on the owner's parent if one
 * exists, and otherwise with RenderManager. It registers only once it holds at least one child,
 * and it deregisters when the last child is removed. CullAndLod computes the InViewFrustrum flags
 * that PreRender and Render then read to skip hidden cullable children. PreCull first reorders the
 * children according to SortMode.
 */
namespace QuaviBex.Game2D
{
    using System;
    using QuaviBex.Extensions;
    using QuaviBex.Graphics;

    public class CompositRenderableComponent : GameComponent2D, IRenderable2D, ICullable2D
    {
        /// <summary>
        /// Children are keyed by the uint id returned from Add. Render order is the index order of
        /// Entries, which ValidateOrder may rearrange.
        /// </summary>
        private LookupCollection<IRenderable2D> renderables = new LookupCollection<IRenderable2D>(8);
        private ITransformProvider transformProvider;
        private bool sortValid;
        private RenderableSortMode sortMode;
        /// <summary>
        /// Id of this composite in whichever list it joined. Null means it is not registered, which
        /// is how AddToRenderList avoids registering twice.
        /// </summary>
        private uint? renderEntry;
        /// <summary>
        /// Parent composite chosen at registration, kept so that RemoveFromRenderList removes from
        /// the same place it added to.
        /// </summary>
        private CompositRenderableComponent composit;

        public CompositRenderableComponent(int layer)
        {
            Layer = layer;
        }

        public event EventHandler BeforeRender;
        private void OnBeforeRender(EventArgs e)
        {
            var handler = BeforeRender;
            handler?.Invoke(this, e);
        }

        public bool InViewFrustrum { get; private set; }

        public void PreCull(ISceneCamera2D camera)
        {
            ValidateOrder();
            for (var i = 0; i < renderables.Count; i++)
            {
                var cullable = renderables.Entries[i] as ICullable2D;
                cullable?.PreCull(camera);
            }
        }

        public void CullAndLod(ISceneCamera2D camera)
        {
            // Reset first so the result is the OR of the cullable children alone. A composite with
            // no cullable children reports false.
            InViewFrustrum = false;
            for (var i = 0; i < renderables.Count; i++)
            {
                var cullable = renderables.Entries[i] as ICullable2D;
                if (cullable == null) continue;
                cullable.CullAndLod(camera);
                InViewFrustrum |= cullable.InViewFrustrum;
            }
        }

        public void PreRender(ISceneCamera2D camera)
        {
            for (var i = 0; i < renderables.Count; i++)
            {
                var r = renderables.Entries[i];
                var cull = r as ICullable2D;
                // Non-cullable children are always prepared. Cullable ones are prepared only if
                // the last CullAndLod marked them visible.
                if (cull == null || cull.InViewFrustrum)
                    r.PreRender(camera);
            }
        }

        public void Render(ISceneCamera2D camera)
        {
            // Raised once per Render call, even when no child ends up drawn.
            OnBeforeRender(EventArgs.Empty);

            for (var i = 0; i < renderables.Count; i++)
            {
                var r = renderables.Entries[i];
                var cull = r as ICullable2D;
                if (cull == null || cull.InViewFrustrum)
                    r.Render(camera);
            }
        }

        public int Layer { get; set; }
        /// <summary>
        /// The world position with WorldDepth as Z, which a parent composite's Depth sort reads. It
        /// is zero until AfterLoad finds a transform provider.
        /// </summary>
        public Microsoft.Xna.Framework.Vector3 Position =>
            transformProvider == null
                ? Microsoft.Xna.Framework.Vector3.Zero
                : new Microsoft.Xna.Framework.Vector3(transformProvider.WorldPosition,
                    transformProvider.WorldDepth);

        public float Angle => transformProvider.WorldAngle;

        protected internal override void AfterLoad()
        {
            base.AfterLoad();
            // Looked up among the owner's components, so Position stays zero until this has run.
            transformProvider = Owner.Components.FindComponent<ITransformProvider>();
        }

        protected override void OnLoad()
        {
            base.OnLoad();
            AddToRenderList();
        }

        private void AddToRenderList()
        {
            // An empty composite stays out of the render lists. A later Add while loaded registers
            // it.
            if (renderables.Count == 0 || renderEntry != null)
                return;

            // Nesting: if the owner's parent has a composite, this one becomes a child of it
            // rather than a top-level renderable.
            composit = Owner.Parent?.Components.FindComponent<CompositRenderableComponent>();
            if (composit != null)
            {
                renderEntry = composit.Add(this);
                return;
            }

            renderEntry = RenderManager.RegisterRenderable(this);
        }

        protected override void OnUnload()
        {
            base.OnUnload();
            RemoveFromRenderList();
        }

        private void RemoveFromRenderList()
        {
            if (renderEntry == null)
                return;

            if (composit != null)
                composit.Remove(renderEntry.Value);
            else
                RenderManager.RemoveRenderable(renderEntry.Value);
            // Cleared so that a later Add or load can register again.
            renderEntry = null;
        }

        public uint Add(IRenderable2D item)
        {
            uint result;
            // The mutation happens under the lock. sortValid is cleared afterwards so the next
            // PreCull reorders the children including the new one.
            lock (renderables)
            {
                result = renderables.Add(item);
            }

            // The first child added after load registers the composite. The call returns early if
            // it is already registered.
            if (IsLoaded)
                AddToRenderList();

            sortValid = false;
            return result;
        }

        public void Remove(uint id)
        {
            lock (renderables)
            {
                renderables.Remove(id);
                // Removing the last child deregisters the composite while the lock is still held.
                if (renderables.Count == 0)
                    RemoveFromRenderList();
            }
        }

        #region Sorting

        /// <summary>
        /// The aliases share values: QueueSortMode equals None, and Y and SortByY equal Depth. That
        /// leaves three distinct behaviours.
        /// </summary>
        public enum RenderableSortMode
        {
            None,
            Depth,
            Layer,
            QueueSortMode = None,
            Y = Depth,
            SortByY = Depth,
        }

        public RenderableSortMode SortMode
        {
            get { return sortMode; }
            set
            {
                if (sortMode == value)
                    return;
                sortMode = value;
                sortValid = false;
            }
        }

        private void ValidateOrder()
        {
            if (sortMode == RenderableSortMode.None || sortValid)
                return;

            if (sortMode == RenderableSortMode.Depth)
                renderables.Sort(
                    (a, b) =>
                    {
                        // Ascending Z. For children at Z 0.2 and 0.5 this returns -1, so the 0.2
                        // child is rendered first.
                        return Math.Sign(a.Position.Z - b.Position.Z);
                    }, renderables.Count);
            else if (sortMode == RenderableSortMode.Layer)
                renderables.Sort((a, b) => Math.Sign(a.Layer - b.Layer), renderables.Count);
        }

        #endregion
    }
}
