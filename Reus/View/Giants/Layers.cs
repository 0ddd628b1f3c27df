namespace Reus.View.Giants
{
	/// <summary>
	/// Render layers of giants and of what they spawn; a giant type may sit a little in front of or
	/// behind the others.
	/// </summary>
	public enum Layers
	{
		TREES = 2000,
		GIANTS = 2600,
		Giant = GIANTS,
		SPAWNED = 2700
	}
}
