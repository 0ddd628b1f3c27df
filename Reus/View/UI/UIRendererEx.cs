/*
 * Registers a render callback with the UI renderer under the "CooldownControl" key, the same
 * string CooldownControl uses as its Style.
 */
using Reus.View.UI.Controls;
using QuaviBex.UI;
using QuaviBex.UI.Controls;
using QuaviBex.UI.Rendering;

namespace Reus.View.UI {
	public static class UIRendererEx {
		public static void InitializeGameRenderers(UIRenderer renderer) {
			renderer.RenderCallbacks.Add("CooldownControl", RenderCooldownControl);
		}

		private static void RenderCooldownControl(UIRenderContext context) {
		}
	}
}
