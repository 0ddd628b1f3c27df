namespace Reus.View.Common.Palettes
{
	/// <summary>
	/// Which gradient of a palette a vertex uses: a blend from the source gradient to the target
	/// gradient by Interpolation.
	/// </summary>
	public readonly record struct GradientIndex(int SourceIndex, int TargetIndex, float Interpolation)
	{
		public GradientIndex(int index)
			: this(index, index, 0f)
		{
		}
	}
}
