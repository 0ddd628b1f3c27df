namespace Reus.View.Components
{
	/// <summary>
	/// Draws the shadows of the objects on the background strips, behind the gameplay surface.
	/// </summary>
	public class BackgroundShadowComponent : ShadowManager
	{
		public override int Layer
		{
			get { return 21; }
		}
	}
}
