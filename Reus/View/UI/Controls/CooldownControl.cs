/*
 * Declares a range control that carries an animatable Offset property, default 0, and uses the
 * "CooldownControl" style.
 */
using QuaviBex.Game;
using QuaviBex.UI.Controls;

namespace Reus.View.UI.Controls {
	class CooldownControl : RangeBase {
		public static readonly GamePropertyMetadata<float> OffsetPropertyMeta = GamePropertyDatabase.CreateProperty("Offset", "Appearance", null, 0.0f);

		public float Offset {
			get {
				return this.GetValue(OffsetPropertyMeta);
			}
			set {
				this.SetValue(OffsetPropertyMeta, value);
			}
		}

		public CooldownControl() {
			this.Style = "CooldownControl";
		}
	}
}
