/*
 * Collects registered 2D renderables and draws them through the current camera on each Draw call.
 * Draw culls cullable items in parallel, moves visible ones to the front of the list and sorts
 * only that prefix. It then calls PreRender on each visible item and renders them in order,
 * flushing the sprite batch and notifying layer listeners whenever the layer changes. LoadContent
 * must run before Draw, and Camera must be set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using QuaviBex.Content;
using QuaviBex.Game2D;
using QuaviBex.Graphics.Stereo;

namespace QuaviBex.Graphics
{
	public class RenderManager2D
	{
		public DebugDrawer2D DebugDraw { get; set; }

		private GraphicsDevice graphicsDevice;

		///<summary>Sorting sorts first by layer, then by Y coordinate, then by X coordinate.</summary>
		public static int RenderableSortLayeredTopDown(IRenderable2D x, IRenderable2D y)
		{
			// Ascending order: lower layer first, then lower Y, then lower X; for equal layers, Y
			// 5 sorts before Y 10.
			if (x.Layer < y.Layer)
				return -1;
			else if (y.Layer < x.Layer)
				return 1;

			if (x.Position.Y < y.Position.Y)
				return -1;
			else if (y.Position.Y < x.Position.Y)
				return 1;

			if (x.Position.X < y.Position.X)
				return -1;
			else if (y.Position.X < x.Position.X)
				return 1;

			return 0;
		}

		private int SortRenderablesByVisibility(IRenderable2D x, IRenderable2D y)
		{
			return RenderableSorter(x, y);
		}

		public Func<IRenderable2D, IRenderable2D, int> RenderableSorter { get; set; }

		public RenderManager2D()
		{
			RenderableSorter = RenderableSortLayeredTopDown;
		}

		public ISceneCamera2D Camera { get; set; }

		public void AddLayerListener(int layer, ILayerListener listener)
		{
			// The listener table grows to layer + 1 slots on demand, and unused slots stay null.
			if (layerListeners.Length <= layer)
				Array.Resize(ref layerListeners, layer + 1);

			if (layerListeners[layer] == null)
				layerListeners[layer] = new List<ILayerListener>();

			layerListeners[layer].Add(listener);
		}

		List<ILayerListener>[] layerListeners = new List<ILayerListener>[0];

		public int RenderableCount { get { return renderableCount; } }
		public int VisibleCount { get { return visibleCount; } }

		public SpriteBatcher SpriteBatch { get { return spriteBatch; } }

		public GraphicsDevice GraphicsDevice { get { return graphicsDevice; } }

		public uint RegisterRenderable(IRenderable2D renderable)
		{
			// Registration and removal lock the list; the returned id is the key that
			// RemoveRenderable expects.
			lock (renderList)
			{
				return renderList.Add(renderable);
			}
		}

		public void RemoveRenderable(uint id)
		{
			lock (renderList)
			{
				renderList.Remove(id);
			}

		}

		private readonly LookupCollection<IRenderable2D> renderList = new LookupCollection<IRenderable2D>(2048);

		private SpriteBatcher spriteBatch;
		private int renderableCount;
		private int visibleCount;

		public void LoadContent(GraphicsDevice graphicsDevice, ReferencedContentManager contentManager)
		{
			this.graphicsDevice = graphicsDevice;

			spriteBatch = new SpriteBatcher(graphicsDevice, contentManager);

			DebugDraw = new DebugDrawer2D(graphicsDevice);
		}

		public void UnloadContent()
		{
			spriteBatch.Dispose();
		}

		private int numVisibleRenderables;
		public void Draw(Eye eye, float aspectRatio = -1)
		{
			// A non-positive aspectRatio, including the default -1, falls back to the viewport's
			// ratio.
			Camera.AspectRatio = aspectRatio <= 0 ? graphicsDevice.Viewport.AspectRatio : aspectRatio;
			Camera.Eye = eye;

			spriteBatch.Projection = Camera.Projection;
			spriteBatch.World = Camera.View;

			var viewFrustrum = Camera.ViewFrustrum2D;

			var renderables = renderList.Entries;
			numVisibleRenderables = renderList.Count;

			// Only the first Count entries are treated as live, here and below. Their cull and LOD
			// calls run concurrently, so implementations must tolerate parallel calls.
			renderables.Take(numVisibleRenderables).AsParallel().OfType<ICullable2D>().ForAll(c =>
			{
				c.PreCull(Camera);

				c.CullAndLod(Camera);
			});
			// move the culled renderables to the end of the list
			int v = numVisibleRenderables - 1;    // highest position that may hold a visible renderable
			int u = 0;    // lowest position that may hold a culled renderable
			// Two-pointer partition: v skips culled items from the end, and u scans for a culled
			// item and swaps it behind v. For [culled, vis, vis, culled], entry 0 swaps with entry
			// 2, leaving the two visible items first. Items that are not cullable always count as
			// visible.
			while (u < v)
			{
				while (v >= u && renderables[v] is ICullable2D && !((ICullable2D)renderables[v]).InViewFrustrum)
				{
					--v;
				}

				while (u < v)
				{
					if (renderables[u] is ICullable2D && !((ICullable2D)renderables[u]).InViewFrustrum)
					{
						renderList.Swap((uint)u, (uint)v);

						--v;
						break;
					}
					else
					{
						++u;
					}
				}
			}

			numVisibleRenderables = v + 1;

			// Only the visible prefix is sorted, using the replaceable RenderableSorter.
			renderList.Sort(RenderableSorter, numVisibleRenderables);

			for (int nr = 0; nr < numVisibleRenderables; nr++)
			{
				renderables[nr].PreRender(Camera);
			}

			visibleCount = 0;

			renderableCount = renderList.Count;

			int currentLayer = int.MinValue;

			for (int nr = 0; nr < numVisibleRenderables; nr++)
			{
				var r = renderables[nr];

				int renderableLayer = r.Layer;

				if (renderableLayer != currentLayer)
				{
					// Flushing before a layer change lets listeners act between batches of
					// different layers.
					spriteBatch.Submit();

					// Ends the previous layer's listeners and gives each skipped layer a Begin and
					// an End; going from layer 1 to 4 ends 1, begins and ends 2 and 3, and 4
					// begins below. The first change starts from layer 0.
					for (int layer = Math.Max(currentLayer, 0); layer < renderableLayer && layer < layerListeners.Length; layer++)
					{
						if (layerListeners[layer] != null)
							foreach (var cb in layerListeners[layer])
							{
								if (layer > currentLayer && layer < renderableLayer)
									cb.Begin(this);

								cb.End(this);
							}					
					}

					if (renderableLayer >= 0 && renderableLayer < layerListeners.Length)
						if (layerListeners[renderableLayer] != null)
							foreach (var cb in layerListeners[renderableLayer])
							{
								cb.Begin(this);
							}
					currentLayer = renderableLayer;
				}

				r.Render(Camera);

				visibleCount++;
			}
			if (currentLayer >= 0 && currentLayer < layerListeners.Length)
				if (layerListeners[currentLayer] != null)
					foreach (var cb in layerListeners[currentLayer])
						cb.End(this);
			
			spriteBatch.Submit();

			DebugDraw.DrawDebug(Camera);

			// Restores Eye.Center after drawing, so an eye set for this pass does not persist on
			// the camera.
			Camera.Eye = Eye.Center;
		}
	}
}
