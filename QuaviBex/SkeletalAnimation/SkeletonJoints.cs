using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace QuaviBex.SkeletalAnimation
{
	/// <summary>
	/// An efficient representation for the skeletal data that is common to
	/// all instances of a skeleton. Specifically, this structure contains the
	/// hierarchical relationships between joints and their orientation in the
	/// bind pose.  Since this data is static, this class is designed to be
	/// instatiated once and shared by the runtime representations of
	/// skeletons.
	/// 
	/// These objects are immutable and are created by the SkeletonLoader.
	/// </summary>
	public class SkeletonJoints
	{
		#region inner structure InternalJoint
		internal struct InternalJoint
		{
			public JointTransform BindPoseLocal;
			/// <summary>
			/// Children are stored contiguously from FirstChild onward, NumChildren of them.
			/// </summary>
			public int FirstChild;
			public string Name;
			public int NumChildren;
			public int Parent;
		}
		#endregion

		internal InternalJoint[] joints;
		internal Dictionary<string, int> name2Index;

		#region Public - Access joints

		public int Count { get { return joints.Length; } }

		public int GetNumberOfChildren(int jointIndex)
		{
			return joints[jointIndex].NumChildren;
		}

		public int GetChild(int jointIndex, int childIndex)
		{
			// childIndex is not checked against NumChildren; callers must stay below it.
			return joints[jointIndex].FirstChild + childIndex;
		}

		public int GetParent(int jointIndex)
		{
			return joints[jointIndex].Parent;
		}

		public string GetName(int jointIndex)
		{
			return joints[jointIndex].Name;
		}

		public int GetIndex(string name)
		{
			// Throws KeyNotFoundException for an unknown joint name.
			return name2Index[name];
		}

		public JointTransform GetBindPoseLocalTransform(int jointIndex)
		{
			return joints[jointIndex].BindPoseLocal;
		}
		#endregion
	}
}
