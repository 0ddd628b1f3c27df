/*
 * Holds one stop of a gradient: a position kept between 0 and 1 and a value of any equatable type.
 * Both setters raise PropertyChanging before storing and PropertyChanged after, but only when the
 * value really differs, and they reuse cached event argument objects.
 */
using System;
using System.ComponentModel;
using Microsoft.Xna.Framework;

namespace QuaviBex
{
	public sealed class GradientStop<T> : INotifyPropertyChanged, INotifyPropertyChanging, IGradientStop where T : IEquatable<T>
	{
		private static readonly PropertyChangedEventArgs PositionChangedEventArgs = new PropertyChangedEventArgs("Position");
		private static readonly PropertyChangingEventArgs PositionChangingEventArgs = new PropertyChangingEventArgs("Position");
		private static readonly PropertyChangedEventArgs ValueChangedEventArgs = new PropertyChangedEventArgs("Value");
		private static readonly PropertyChangingEventArgs ValueChangingEventArgs = new PropertyChangingEventArgs("Value");

		private float position;
		private T value;

		public GradientStop()
		{
		}

		public GradientStop(GradientStop<T> other)
		{
			this.position = other.position;
			this.value = other.value;
		}

		public GradientStop(float position, T value)
		{
			this.position = position;
			this.value = value;
		}

		public float Position
		{
			get
			{
				return this.position;
			}
			set
			{
				// Input is clamped before the comparison: 1.5 becomes 1 and -0.2 becomes 0, so
				// setting 1.5 on a stop already at 1 raises no events.
				var clampedValue = MathHelper.Clamp(value, 0f, 1f);
				if (Math.Abs(this.position - clampedValue) > 1e-9)
				{
					OnPropertyChanging(PositionChangingEventArgs);
					this.position = clampedValue;
					OnPropertyChanged(PositionChangedEventArgs);
				}
			}
		}

		public T Value
		{
			get
			{
				return this.value;
			}
			set
			{
				// The change test calls Equals on the incoming value, so for a reference type that
				// value must not be null.
				if (!value.Equals(this.value))
				{
					OnPropertyChanging(ValueChangingEventArgs);
					this.value = value;
					OnPropertyChanged(ValueChangedEventArgs);
				}
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;

		public event PropertyChangingEventHandler PropertyChanging;

		private void OnPropertyChanged(PropertyChangedEventArgs e)
		{
			if (this.PropertyChanged != null)
			{
				this.PropertyChanged(this, e);
			}
		}

		private void OnPropertyChanging(PropertyChangingEventArgs e)
		{
			if (this.PropertyChanging != null)
			{
				this.PropertyChanging(this, e);
			}
		}
	}
}
