/*
 * Builds the visual parts of a named skeleton from a loaded collection as child game objects of
 * the owner. For each sprite and each particle effect, it creates a node holding a joint component
 * and either a static sprite or a particle system. The joint component is built from the joint's
 * parent and bind-pose local transform. All nodes are added to the owner's children sorted by
 * render order. AfterLoad requires a transform provider on the owner. Hit tests scan the sprites
 * from the last index to the first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using QuaviBex.Game;
using QuaviBex.SkeletalAnimation;
using QuaviBex.Collections;
using QuaviBex.Graphics;
using QuaviBex.Extensions;
using QuaviBex.Particles;
using QuaviBex.Game2D.Particles;

namespace QuaviBex.Game2D
{
    public class SkeletonComponent : GameComponent2D
    {
        private IndexedListNode<IRenderable2D> renderEntry;


        public Skeleton Skeleton { get; private set; }

        public SkeletonPose Pose { get; private set; }

        private ITransformProvider transform;

        public ITransformProvider Transform { get { return transform; } }

     

        private string skeletonCollectionName;
        private string skeletonName;

        private StaticSpriteComponent[] sprites;

        private ParticleSystemComponent[] particles;

        #region ctor
        public SkeletonComponent(string collection, string skeleton)
        {
            skeletonCollectionName = collection;
            skeletonName = skeleton;
        }

        #endregion

        #region lifecycle

        protected override void OnLoad()
        {
            base.OnLoad();

            // The collection is loaded by name and then indexed by the skeleton name.
            Skeleton = Content.Load<SkeletonCollection>(skeletonCollectionName)[skeletonName];
            Pose = new SkeletonPose(Skeleton);

            // Sprites
            List<KeyValuePair<int, GameObject>> renderorder = new List<KeyValuePair<int, GameObject>>();

            int numsprites = Skeleton.Sprites.GetNumberOfSprites();
            // The array index equals the skeleton's sprite index, so GetSpriteAt returns an index
            // that the skeleton's sprite data can use.
            sprites = new StaticSpriteComponent[numsprites];
            for (int i = 0; i < numsprites; i++)
            {
                int joint = Skeleton.Sprites.GetJoint(i);
                Texture2D texture;
                Rectangle source;
                Skeleton.Sprites.GetSpriteImage(i, out texture, out source);

                int ro = Skeleton.Sprites.GetRenderOrder(i);

                GameObject node = new GameObject();
                node.Components.AddComponent(new SkeletonJointComponent(this, this.Skeleton.Joints.GetParent(joint), this.Skeleton.Joints.GetBindPoseLocalTransform(joint)));
                node.Components.AddComponent(sprites[i] = new StaticSpriteComponent(texture, source, Skeleton.Sprites.GetOrigin(i), ro));

                renderorder.Add(new KeyValuePair<int, GameObject>(ro, node));
            }

            // Particles
            int numeffects = Skeleton.Effects.GetNumberOfEffects();
            this.particles = new ParticleSystemComponent[numeffects];
            for (int i = 0; i < numeffects; i++)
            {
                ParticleEffect effect= this.Skeleton.Effects.GetSpriteEffect(i);
                int joint= Skeleton.Effects.GetJoint(i);
                int ro= Skeleton.Effects.GetRenderOrder(i);

                GameObject node = new GameObject();
                node.Components.AddComponent(new SkeletonJointComponent(this, this.Skeleton.Joints.GetParent(joint), this.Skeleton.Joints.GetBindPoseLocalTransform(joint)));
                // A start time of 1 makes each effect pre-simulate one second at load, so it
                // appears already running.
                node.Components.AddComponent(new ParticleSystemComponent(effect, ro, 1f));

                renderorder.Add(new KeyValuePair<int, GameObject>(ro, node));
            }
          
            // Create render node tree in correct order
            renderorder.OrderBy(s => s.Key).Select(s => s.Value).Foreach(base.Owner.Children.Add);
         
        }

        protected override void OnUnload()
        {
            // The entry is removed only while it is still valid, and then cleared so a second
            // unload does nothing.
            if (renderEntry != null && renderEntry.IsValid)
            {
                renderEntry.Remove();
                renderEntry = null;
            }

            base.OnUnload();
        }

        protected internal override void AfterLoad()
        {
            base.AfterLoad();

            transform = Owner.Components.FindComponent<ITransformProvider>();
            if (transform == null)
            {
                // A missing transform fails at AfterLoad, because Position reads it.
                throw new Exception("Skeleton component requires a transform component.");
            }
        }


        #endregion

        public int Layer { get; set; }
        public Vector2 Position
        {
            get
            {
                return transform.WorldPosition;                
            }
        }

        /// <summary>
        /// The skeleton never hides itself; visibility is decided per sprite.
        /// </summary>
        public bool Visible { get { return true; } }

        public event EventHandler BeforeRender;
        protected void OnBeforeRender(EventArgs e)
        {
            EventHandler handler = this.BeforeRender;
            if (handler != null)
                handler(this, e);
        }

        public bool HitTest(Vector2 worldPosition)
        {
            return this.GetSpriteAt(worldPosition) >= 0;
        }

        public int GetSpriteAt(Vector2 worldPosition, float maxAlpha = 0.9f, bool ignoreIfFlipping = false)
        {
            // Walks from the highest index down, so where sprites overlap, the higher index wins.
            // maxAlpha is passed through to each sprite's alpha test.
            for (int i = this.sprites.Length - 1; i >= 0; i--)
            {
                if (this.sprites[i].Visible && this.sprites[i].HitTestAlpha(worldPosition, maxAlpha))
                {
                    // The cast expects each sprite's transform to be the joint component created
                    // with it in OnLoad. A flipping hit is skipped and the search continues with
                    // lower indices.
                    if (!ignoreIfFlipping || !((SkeletonJointComponent)this.sprites[i].Transform).IsFlipping)
                    {
                        return i;
                    }

                }
            }
            // -1 means no sprite was hit, which HitTest turns into false.
            return -1;
        }

        /// <summary>
        /// Runs the same scan as GetSpriteAt without the flip filter, and returns the component
        /// instead of its index.
        /// </summary>
        public StaticSpriteComponent GetSpriteComponentAt(Vector2 worldPosition, float maxAlpha = 0.9f)
        {
            for (int i = this.sprites.Length - 1; i >= 0; i--)
            {
                if (this.sprites[i].Visible && this.sprites[i].HitTestAlpha(worldPosition, maxAlpha))
                {                   
                    return this.sprites[i];                    
                }
            }
            return null;
        }


    }
}
