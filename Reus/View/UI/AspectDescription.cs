/*
 * Holds one aspect's name, display name and description as read from content, where icon, extra
 * flora text and image index may be left out.
 */
using Microsoft.Xna.Framework.Content;

namespace Reus.View.UI
{
	/// <summary>
	/// Reads aspect names/descriptions from a content file.
	/// </summary>
	public class AspectDescription
	{
	    public AspectDescription()
	    {
	        // Sets the default for the optional image index, so content that leaves it out keeps
	        // 1.
	        ImageIndex = 1;
	    }

	    public string Name { get; set; }

        public string DisplayName { get; set; }

        public string Description { get; set; }

        [ContentSerializer(Optional = true)]
        public string Icon { get; set; }

        [ContentSerializer(Optional = true)]
        public string ExtraFloraDescription { get; set; }

        [ContentSerializer(Optional = true)]
        public int ImageIndex { get; set; }
    }
}
