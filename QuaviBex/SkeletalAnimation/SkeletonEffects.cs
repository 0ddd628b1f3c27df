using System.Collections.Generic;
using Microsoft.Xna.Framework;
using QuaviBex.Particles;

namespace QuaviBex.SkeletalAnimation
{
	/// <summary>
	/// An efficient representation for the catalog of visual effects that are attached
	/// to a skeleton.  Some of these effects are sprite sets that are animated by the skeletal
	/// system (like watches and magic thingys), and some are particle effects that are generated
	/// by particle engine and rendered by a particle manager.  
	/// 
	/// Both the sprite and the particle effects make use of the <see cref="JointTransform"/>s provided
	/// by the skeleton to construct their animated effects.  The locations of the sprites or emitters
	/// in the effect is defined by attachment points in the skeleton.
	/// 
	/// <seealso cref="PlayAnimation"/>
	/// <seealso cref="SkeletonInstance"/>
	/// <seealso cref="Skeleton"/>
	/// </summary>
	public class SkeletonEffects
	{
		#region inner struct Effect
		/// <summary>
		/// One catalog entry per effect, bound to a skeleton joint index.
		/// </summary>
		internal struct Effect
		{
			public string name;
			public int index;
			public int joint;
			public ParticleEffect effect;
			public bool isVisible;
			public int renderOrder;
		}
		#endregion

		/// <summary>
		/// name2Int maps effect names to positions in effects. GetIndex throws KeyNotFoundException
		/// for an unknown name.
		/// </summary>
		internal Dictionary<string, int> name2Int;
		internal Effect[] effects;

		internal SkeletonEffects() { }

		#region Public Methods

		/// <summary>
		/// All accessors index effects directly, so an out-of-range index throws
		/// IndexOutOfRangeException.
		/// </summary>
		public int GetNumberOfEffects()
		{
			return effects.Length;
		}

		public int GetIndex(string name)
		{
			return name2Int[name];
		}

		public string GetName(int effectIndex)
		{
			return effects[effectIndex].name;
		}

		public int GetJoint(int effectIndex)
		{
			return effects[effectIndex].joint;
		}

		public bool IsBindPoseVisible(int effectIndex)
		{
			return effects[effectIndex].isVisible;
		}

		public ParticleEffect GetSpriteEffect(int effectIndex)
		{
			return effects[effectIndex].effect;
		}

		public int GetRenderOrder(int effectIndex)
		{
			return effects[effectIndex].renderOrder;
		}

		#endregion
	}
}
