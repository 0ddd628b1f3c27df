using Microsoft.Xna.Framework;
using QuaviBex.Game;

namespace QuaviBex.UI.Controls
{
    /// <summary>
    /// A value kept between Minimum and Maximum, with the steps input changes it by.
    /// </summary>
    public class RangeBase : UIControl
    {
        public static readonly GamePropertyMetadata<float> ValuePropertyMeta = GamePropertyDatabase.CreateProperty<float>("Value", "Common\u00A0Properties", null, 0f);
        public static readonly GamePropertyMetadata<float> MinimumPropertyMeta = GamePropertyDatabase.CreateProperty<float>("Minimum", "Common\u00A0Properties", null, 0f);
        public static readonly GamePropertyMetadata<float> MaximumPropertyMeta = GamePropertyDatabase.CreateProperty<float>("Maximum", "Common\u00A0Properties", null, 1f);
        public static readonly GamePropertyMetadata<float> SmallChangePropertyMeta = GamePropertyDatabase.CreateProperty<float>("SmallChange", "Behavior", null, 1f);
        public static readonly GamePropertyMetadata<float> LargeChangePropertyMeta = GamePropertyDatabase.CreateProperty<float>("LargeChange", "Behavior", null, 10f);

        public RangeBase()
        {
            Style = "RangeBase";

            // A value outside the range is coerced to its nearest end, and a new range pulls the
            // current value inside it. Example: Maximum 1 and Value 3 gives 1.
            Properties.Get(ValuePropertyMeta).Changing += (s, e) => e.CoercedValue = MathHelper.Clamp(e.CoercedValue, Minimum, Maximum);
            Properties.Get(MinimumPropertyMeta).Changed += (s, e) => Value = MathHelper.Clamp(Value, Minimum, Maximum);
            Properties.Get(MaximumPropertyMeta).Changed += (s, e) => Value = MathHelper.Clamp(Value, Minimum, Maximum);
        }

        public float Value
        {
            get { return GetValue(ValuePropertyMeta); }
            set { SetValue(ValuePropertyMeta, value); }
        }

        public float Minimum
        {
            get { return GetValue(MinimumPropertyMeta); }
            set { SetValue(MinimumPropertyMeta, value); }
        }

        public float Maximum
        {
            get { return GetValue(MaximumPropertyMeta); }
            set { SetValue(MaximumPropertyMeta, value); }
        }

        /// <summary>
        /// Gets or sets the step of an arrow key or a wheel line.
        /// </summary>
        public float SmallChange
        {
            get { return GetValue(SmallChangePropertyMeta); }
            set { SetValue(SmallChangePropertyMeta, value); }
        }

        /// <summary>
        /// Gets or sets the step of a page key.
        /// </summary>
        public float LargeChange
        {
            get { return GetValue(LargeChangePropertyMeta); }
            set { SetValue(LargeChangePropertyMeta, value); }
        }
    }
}
