/*
 * Queues textured quads in a CPU array and draws them in batches with a sprite effect. Draw writes
 * each sprite into an InstanceData slot, and a change of texture, blend state or parallax flag, or
 * a nearly full array, first calls Submit. Submit sets effect parameters and device states, then
 * draws either with hardware instancing over one shared quad or by expanding every sprite into six
 * vertices. The setters for the other render states, matrices, effect override and parallax values
 * also flush before changing. Sprites still queued after the last Draw appear only once Submit is
 * called.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using QuaviBex.Content;
using QuaviBex.Game2D;
using QuaviBex.XNA;

namespace QuaviBex.Graphics
{
    public class SpriteBatcher : IDisposable
    {
        public SpriteBatcher(GraphicsDevice graphicsDevice, ReferencedContentManager contentManager)
        {
            this.graphicsDevice = graphicsDevice;
            // Read once into a readonly field, this fixes the dynamic buffer's vertex layout and
            // the render path Submit takes for this object's whole life.
            enableInstancing = !RenderSettings.Global.DisableInstancing;

            // ConfigureSpriteEffect is called directly with the handle as sender, so the effect,
            // its parameters and both techniques are cached before the first Submit.
            effectHandle = contentManager.LoadSwapable<Effect>("Effects/Sprite");
            ConfigureSpriteEffect(effectHandle, EventArgs.Empty);

            activeSamplerState = SamplerState.LinearClamp;
            // Both blend fields start on the same object, so the first Draw does not flush because
            // of blending.
            nextBlendState = activeBlendState = BlendState.AlphaBlend;
            activeRasterizerState = RasterizerState.CullNone;
            activeDepthStencilState = DepthStencilState.None;

            // Four unit-square corners in a static buffer; only the instanced path binds it, as
            // stream 0 under every instance.
            sprite = new VertexBuffer(graphicsDevice, new VertexDeclaration(new VertexElement(
                0, VertexElementFormat.Vector2, VertexElementUsage.Position, 0)), 4, BufferUsage.None);
            sprite.SetData(SpriteCornerVertices);

            spriteIndices = new IndexBuffer(graphicsDevice, IndexElementSize.SixteenBits, 6, BufferUsage.None);
            spriteIndices.SetData(SpriteCornerIndices);

            // Capacity is SpriteBufferSize elements: one sprite each when instancing, otherwise
            // one corner vertex each, six per sprite.
            spriteVertexBuffer = new DynamicVertexBuffer(graphicsDevice,
                enableInstancing ? InstanceData.VertexDecl : NoInstancingVertex.VertexDecl, SpriteBufferSize,
                BufferUsage.WriteOnly);

            spriteBuffer = new InstanceData[SpriteBufferSize];
            currentInstanceBufferOffset = 0;
        }

        public BlendState BlendState
        {
            get { return nextBlendState; }
            // Only records the wanted state; the next Draw sees that it differs from
            // activeBlendState and submits the queued sprites first, so the getter can report a
            // state that no batch uses yet.
            set { nextBlendState = value; }
        }

        public RasterizerState RasterizerState
        {
            get { return activeRasterizerState; }
            set
            {
                // State objects compare by reference, so a distinct instance with identical
                // settings still flushes the batch.
                if (!ReferenceEquals(activeRasterizerState, value))
                {
                    Submit();
                    activeRasterizerState = value;
                }
            }
        }

        public DepthStencilState DepthStencilState
        {
            get { return activeDepthStencilState; }
            set
            {
                if (!ReferenceEquals(activeDepthStencilState, value))
                {
                    Submit();
                    activeDepthStencilState = value;
                }
            }
        }

        public SamplerState SamplesState
        {
            get { return activeSamplerState; }
            set
            {
                if (!ReferenceEquals(activeSamplerState, value))
                {
                    Submit();
                    activeSamplerState = value;
                }
            }
        }

        public Matrix World
        {
            get { return world; }
            set
            {
                // Matrices compare by value, so assigning an equal matrix keeps the current batch
                // open.
                if (world != value)
                {
                    Submit();
                    world = value;
                }
            }
        }

        public Matrix Projection
        {
            get { return projection; }
            set
            {
                if (projection != value)
                {
                    Submit();
                    projection = value;
                }
            }
        }

        public Matrix View
        {
            get { return view; }
            set
            {
                if (view != value)
                {
                    Submit();
                    view = value;
                }
            }
        }

        public Effect EffectOverride
        {
            get { return effectOverride; }
            set
            {
                if (!ReferenceEquals(effectOverride, value))
                {
                    Submit();
                    effectOverride = value;
                }
            }
        }

        public ParallaxSettings ParallaxSettings
        {
            get { return parallaxSettings; }

            set
            {
                Submit();
                parallaxSettings = value;
                // Pending sprites are flushed first, so only sprites batched afterwards use the
                // new values.
                parallaxAmountParam.SetValue(parallaxSettings.Strength);
                parallaxOffsetParam.SetValue(parallaxSettings.Offset);
            }
        }

        public ParallaxParameters ParallaxParameters
        {
            get { return parallaxParameters; }

            set
            {
                // This setter does no comparison, so it flushes even when the value is unchanged.
                Submit();
                parallaxParameters = value;
                // These parameters, like those in ParallaxSettings, belong to the sprite effect,
                // so an EffectOverride active at Submit does not receive them.
                cameraAngleParam.SetValue(parallaxParameters.CameraAngle);
                cameraZoomParam.SetValue(parallaxParameters.CameraZoom);
            }
        }

        private void ConfigureSpriteEffect(object sender, EventArgs eventArgs)
        {
            spriteEffect = ((AssetHandle<Effect>)sender).Asset;
            worldParam = spriteEffect.Parameters["World"];
            viewParam = spriteEffect.Parameters["View"];
            projectionParam = spriteEffect.Parameters["Projection"];
            textureParam = spriteEffect.Parameters["Texture"];


            cameraAngleParam = spriteEffect.Parameters["CameraAngle"];
            cameraZoomParam = spriteEffect.Parameters["CameraZoom"];
            parallaxAmountParam = spriteEffect.Parameters["ParallaxStrength"];
            parallaxOffsetParam = spriteEffect.Parameters["ParallaxOffset"];

            parallaxedTechnique = spriteEffect.Techniques["Parallaxed"];
            nonParallaxedTechnique = spriteEffect.Techniques["Default"];
        }

        public void Submit()
        {
            // With nothing queued, Submit returns before touching the effect or the device, so
            // repeated calls are no-ops.
            if (currentSpriteIndex == 0) return;

            var effect = EffectOverride ?? spriteEffect;

            // Parameters are fetched by name on whichever effect is active, so an override needs
            // its own World, View, Projection and Texture parameters.
            effect.Parameters["World"].SetValue(world);
            effect.Parameters["View"].SetValue(view);
            effect.Parameters["Projection"].SetValue(projection);
            effect.Parameters["Texture"].SetValue(activeTexture);

            // Because every setter flushes before it changes a value, these are the states the
            // queued sprites were recorded under.
            graphicsDevice.DepthStencilState = activeDepthStencilState;
            graphicsDevice.RasterizerState = activeRasterizerState;
            graphicsDevice.BlendState = activeBlendState;
            graphicsDevice.SamplerStates[0] = activeSamplerState;

            // Draw flushes whenever the parallax flag changes, so each batch uses one technique;
            // only its first pass is applied.
            effect.CurrentTechnique = currentlyApplyParallax ? parallaxedTechnique : nonParallaxedTechnique;
            effect.CurrentTechnique.Passes[0].Apply();

            if (enableInstancing)
                RenderInstanced();
            else
                RenderNonInstanced();

            currentSpriteIndex = 0;
        }

        private unsafe void RenderNonInstanced()
        {
            // Each queued sprite becomes six vertices, one per index, each holding the full
            // instance data plus its corner; 100 sprites give 600 vertices and 200 triangles.
            var vertices = new NoInstancingVertex[currentSpriteIndex * SpriteCornerIndices.Length];

            fixed (NoInstancingVertex* pVert = vertices)
            fixed (InstanceData* pInst = spriteBuffer)
            {
                NoInstancingVertex* pV = pVert;

                for (int i = 0; i < currentSpriteIndex; i++)
                {
                    InstanceData* pI = pInst + i;

                    foreach (ushort index in SpriteCornerIndices)
                    {
                        pV->Data = *pI;
                        pV->Position = SpriteCornerVertices[index];
                        pV++;
                    }
                }
            }

            SetDataOptions options = SetDataOptions.NoOverwrite;

            // The dynamic buffer works as a ring: NoOverwrite appends after earlier batches unless
            // the batch would reach the end. Then the buffer is discarded and writing restarts at
            // 0; with capacity 16000, offset 15600 and 600 vertices, 16200 >= 16000, so it writes
            // at 0.
            if (currentInstanceBufferOffset + vertices.Length >= spriteVertexBuffer.VertexCount)
            {
                options = SetDataOptions.Discard;
                currentInstanceBufferOffset = 0;
            }

            spriteVertexBuffer.SetData
                (
                    currentInstanceBufferOffset * NoInstancingVertex.ElementSize,
                    vertices,
                    0,
                    vertices.Length,
                    NoInstancingVertex.ElementSize,
                    options);

            // The binding starts at the batch's offset, so vertex 0 in DrawPrimitives is the
            // batch's first vertex.
            graphicsDevice.SetVertexBuffers(new VertexBufferBinding(spriteVertexBuffer, currentInstanceBufferOffset));
            graphicsDevice.DrawPrimitives(PrimitiveType.TriangleList, 0, currentSpriteIndex * 2);

            currentInstanceBufferOffset += vertices.Length;
        }

        private void RenderInstanced()
        {
            SetDataOptions options = SetDataOptions.NoOverwrite;

            // Same ring logic counted in sprites; a buffer whose content was lost is also refilled
            // from 0.
            if (currentInstanceBufferOffset + currentSpriteIndex >= spriteVertexBuffer.VertexCount ||
                spriteVertexBuffer.IsContentLost)
            {
                options = SetDataOptions.Discard;
                currentInstanceBufferOffset = 0;
            }

            spriteVertexBuffer.SetData
                (
                    currentInstanceBufferOffset * InstanceData.ElementSize,
                    spriteBuffer,
                    0,
                    currentSpriteIndex,
                    InstanceData.ElementSize,
                    options);

            // Stream 0 repeats the four quad corners for every instance, and stream 1 advances one
            // InstanceData per instance, starting at the batch's offset.
            graphicsDevice.SetVertexBuffers(
                new VertexBufferBinding(sprite),
                new VertexBufferBinding(spriteVertexBuffer, currentInstanceBufferOffset, 1));

            graphicsDevice.Indices = spriteIndices;
            // Each instance draws the indexed quad: 4 vertices and 2 triangles, repeated
            // currentSpriteIndex times.
            graphicsDevice.DrawInstancedPrimitives(PrimitiveType.TriangleList, 0, 0, 4, 0, 2, currentSpriteIndex);

            currentInstanceBufferOffset += currentSpriteIndex;
        }

        public void Draw(Texture2D texture, Vector2 position, Rectangle? sourceRectangle, Vector2 size, float rotation,
                         Vector2 origin, Color tintColor, float depth = 0, SpriteEffects effects = SpriteEffects.None,
                         bool applyParallax = false)
        {
            // Forwards with zero shear.
            Draw(texture, position, sourceRectangle, size, rotation, Vector2.Zero, origin, tintColor, depth, effects,
                 applyParallax);
        }

        public unsafe void Draw(Texture2D texture, Vector2 position, Rectangle? sourceRectangle, Vector2 size,
                                float rotation,
                                Vector2 sheer, Vector2 origin, Color tintColor, float depth = 0,
                                SpriteEffects effects = SpriteEffects.None, bool applyParallax = false)
        {
            // Flushes one slot early: with SpriteBufferSize 16000 a batch holds at most 15999
            // sprites before the next Draw submits; without instancing the limit is a sixth of that.
            if (!ReferenceEquals(activeTexture, texture) ||
                currentSpriteIndex + 1 >= (enableInstancing ? SpriteBufferSize : SpriteBufferSize / SpriteCornerIndices.Length) ||
                !ReferenceEquals(nextBlendState, activeBlendState) ||
                currentlyApplyParallax != applyParallax)
            {
                // The flush comes first so queued sprites keep their old texture, blend and
                // parallax. On the first Draw activeTexture is null, so this branch runs and
                // Submit returns at once.
                Submit();
                activeTexture = texture;
                activeBlendState = nextBlendState;
                currentlyApplyParallax = applyParallax;
            }

            // texture must not be null; its inverse size turns pixel coordinates into 0–1 texture
            // coordinates.
            var textureExtends = new Vector2(texture.Width, texture.Height);
            var textureExtendsInv = new Vector2(1/textureExtends.X, 1/textureExtends.Y);

            Vector2 topLeft = sourceRectangle.HasValue
                                  ? new Vector2(sourceRectangle.Value.Left, sourceRectangle.Value.Top) * textureExtendsInv
                                  : new Vector2(0, 0);
            // This holds the source width and height in texture units, not a corner: a 256×128
            // texture with source (64, 32, 32, 16) gives topLeft (0.25, 0.25) and bottomRight
            // (0.125, 0.125).
            Vector2 bottomRight = sourceRectangle.HasValue
                                      ? new Vector2(sourceRectangle.Value.Width, sourceRectangle.Value.Height) *
                                        textureExtendsInv
                                      : new Vector2(1, 1);

            int idx = currentSpriteIndex;
            currentSpriteIndex++;

            bool flipHorizontally = ((effects & SpriteEffects.FlipHorizontally) != 0);
            bool flipVertically = ((effects & SpriteEffects.FlipVertically) != 0);

            fixed (InstanceData* pInst = spriteBuffer)
            {
                InstanceData* pData = pInst + idx;

                // The origin becomes a fraction of the source size, or of the whole texture
                // without one: origin (16, 8) on a 32×16 rectangle gives (0.5, 0.5).
                pData->Origin = origin/
                                (sourceRectangle.HasValue
                                     ? new Vector2(sourceRectangle.Value.Width, sourceRectangle.Value.Height)
                                     : textureExtends);

                pData->Position = new Vector3(position, depth);
                pData->Rotation = rotation;
                pData->Shearing = sheer;
                pData->Size = size;
                pData->SourceRect = new Vector4(topLeft.X, topLeft.Y, bottomRight.X, bottomRight.Y);

                // Mirrors the origin, so 0.25 becomes 0.75, and starts U at the right edge with a
                // negative width: U 0.25 with width 0.125 becomes 0.375 with width -0.125.
                if (flipHorizontally)
                {
                    pData->Origin.X = 1 - pData->Origin.X;
                    pData->SourceRect.X += pData->SourceRect.Z;
                    pData->SourceRect.Z = -pData->SourceRect.Z;
                }

                if (flipVertically)
                {
                    pData->Origin.Y = 1 - pData->Origin.Y;
                    pData->SourceRect.Y += pData->SourceRect.W;
                    pData->SourceRect.W = -pData->SourceRect.W;
                }

                // The tint is stored as a Vector4 with channels scaled to 0–1.
                pData->Tint = tintColor.ToVector4();
            }
        }

        public void Dispose()
        {
            spriteEffect.Dispose();
        }

        /// <summary>
        /// Element capacity of both the staging array and the dynamic vertex buffer.
        /// </summary>
        public const int SpriteBufferSize = 16000;

        private static readonly Vector2[] SpriteCornerVertices = new[]
                                                                     {
                                                                         new Vector2(0, 0),
                                                                         new Vector2(1, 0),
                                                                         new Vector2(0, 1),
                                                                         new Vector2(1, 1),
                                                                     };

        /// <summary>
        /// Two triangles, 0-1-2 and 1-2-3, sharing the 1–2 diagonal.
        /// </summary>
        private static readonly ushort[] SpriteCornerIndices = new ushort[]{0,1,2,1,2,3};

        private struct NoInstancingVertex : IVertexType
        {
            public Vector2 Position;
            public InstanceData Data;

            public static int ElementSize
            {
                get { return VertexDecl.VertexStride; }
            }

            public VertexDeclaration VertexDeclaration
            {
                get { return VertexDecl; }
            }

            /// <summary>
            /// The same elements as InstanceData, shifted 8 bytes past the corner position (0→8
            /// through 56→64), with usage indices kept at 0–6 so both layouts feed the same
            /// texture-coordinate slots.
            /// </summary>
            public static readonly VertexDeclaration VertexDecl = new VertexDeclaration(
                new VertexElement(0, VertexElementFormat.Vector2, VertexElementUsage.Position, 0),

                new VertexElement(8, VertexElementFormat.Vector2, VertexElementUsage.TextureCoordinate, 0),

                new VertexElement(16, VertexElementFormat.Vector3, VertexElementUsage.TextureCoordinate, 1),
                new VertexElement(28, VertexElementFormat.Vector2, VertexElementUsage.TextureCoordinate, 2),
                new VertexElement(36, VertexElementFormat.Single, VertexElementUsage.TextureCoordinate, 3),
                new VertexElement(40, VertexElementFormat.Vector2, VertexElementUsage.TextureCoordinate, 4),
                new VertexElement(48, VertexElementFormat.Vector4, VertexElementUsage.TextureCoordinate, 5),
                new VertexElement(64, VertexElementFormat.Vector4, VertexElementUsage.TextureCoordinate, 6));
        }

        /// <summary>
        /// SetData copies these structs as raw bytes, so field order and sizes must match
        /// VertexDecl's offsets: Shearing at 0, Position at 8, and so on through SourceRect at 56.
        /// </summary>
        private struct InstanceData : IVertexType
        {
            public Vector2 Shearing;
            public Vector3 Position;
            public Vector2 Size;
            public float Rotation;
            public Vector2 Origin;
            public Vector4 Tint;
            public Vector4 SourceRect;

            public VertexDeclaration VertexDeclaration
            {
                get { return VertexDecl; }
            }

            public static int ElementSize
            {
                get { return VertexDecl.VertexStride; }
            }

            public static readonly VertexDeclaration VertexDecl = new VertexDeclaration(
                new VertexElement(0, VertexElementFormat.Vector2, VertexElementUsage.TextureCoordinate, 0),

                new VertexElement(8, VertexElementFormat.Vector3, VertexElementUsage.TextureCoordinate, 1),
                new VertexElement(20, VertexElementFormat.Vector2, VertexElementUsage.TextureCoordinate, 2),
                new VertexElement(28, VertexElementFormat.Single, VertexElementUsage.TextureCoordinate, 3),
                new VertexElement(32, VertexElementFormat.Vector2, VertexElementUsage.TextureCoordinate, 4),
                new VertexElement(40, VertexElementFormat.Vector4, VertexElementUsage.TextureCoordinate, 5),
                new VertexElement(56, VertexElementFormat.Vector4, VertexElementUsage.TextureCoordinate, 6));
        }

        private readonly GraphicsDevice graphicsDevice;
        private InstanceData[] spriteBuffer;
        /// <summary>
        /// Number of sprites queued in spriteBuffer; at zero, Submit draws nothing.
        /// </summary>
        private int currentSpriteIndex;

        private BlendState nextBlendState;
        private BlendState activeBlendState;

        private SamplerState activeSamplerState;
        private RasterizerState activeRasterizerState;
        private DepthStencilState activeDepthStencilState;
        private Texture2D activeTexture;

        private Matrix projection = Matrix.Identity;
        private Matrix view = Matrix.Identity;
        private Matrix world = Matrix.Identity;

        private VertexBuffer sprite;
        private IndexBuffer spriteIndices;
        private DynamicVertexBuffer spriteVertexBuffer;
        /// <summary>
        /// Write position in the dynamic buffer, counted in elements (sprites when instancing,
        /// vertices otherwise); it advances after each draw and resets to 0 on discard.
        /// </summary>
        private int currentInstanceBufferOffset;

        private AssetHandle<Effect> effectHandle;
        private Effect spriteEffect;
        private EffectParameter worldParam;
        private EffectParameter viewParam;
        private EffectParameter projectionParam;
        private EffectParameter textureParam;

        readonly bool enableInstancing;
        private Effect effectOverride;

        private bool currentlyApplyParallax;
        private ParallaxSettings parallaxSettings;
        private ParallaxParameters parallaxParameters;

        private EffectTechnique nonParallaxedTechnique;
        private EffectTechnique parallaxedTechnique;
        private EffectParameter cameraAngleParam;
        private EffectParameter cameraZoomParam;
        private EffectParameter parallaxAmountParam;
        private EffectParameter parallaxOffsetParam;
    }
}
