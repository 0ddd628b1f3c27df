/*
 * Merges two independently edited stop lists, colour stops and alpha stops, into one colour
 * gradient sampled at positions from 0 to 1. Stops live in observable collections, and adding,
 * removing or editing a stop clears a flag so the merged list is rebuilt lazily on the next sample
 * or read of Gradient. An optional lookup table built by CreateLinearGradient takes over sampling
 * once present and is not refreshed by stop edits. Stop events are re-raised as this object's
 * change notifications, and the content pipeline reaches the stops through private array
 * properties.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Collections.ObjectModel;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using GraphicsDevice = Microsoft.Xna.Framework.Graphics.GraphicsDevice;
using Point = Microsoft.Xna.Framework.Point;
using Rectangle = Microsoft.Xna.Framework.Rectangle;
using QuaviBex.Animation.Traits;
using QuaviBex.Extensions;

namespace QuaviBex
{
	public class ColorGradient : IColorTransition, INotifyPropertyChanging, INotifyPropertyChanged, ICloneable
	{
		private readonly ObservableCollection<GradientStop<float>> alphaStops;
		private readonly ObservableCollection<GradientStop<Color>> colorStops;
		/// <summary>
		/// Cached merge of both stop lists in ascending position; meaningful only while
		/// gradientValid is true.
		/// </summary>
		private readonly List<GradientStop<Color>> gradient = new List<GradientStop<Color>>();
		private bool gradientValid;

		private bool linearGradientValid;
		/// <summary>
		/// Evenly spaced samples from 0 to 1 read by SampleLinear; in use only while
		/// linearGradientValid is true.
		/// </summary>
		private Color[] linearGradient;

		public ColorGradient(ColorGradient other)
		{
			alphaStops = new ObservableCollection<GradientStop<float>>();
			colorStops = new ObservableCollection<GradientStop<Color>>();

			alphaStops.CollectionChanged += OnAlphaCollectionChanged;
			colorStops.CollectionChanged += OnColorCollectionChanged;

			if (other.gradientValid)
			{
				gradient.AddRange(other.gradient);
				gradientValid = true;
			}

			if (other.linearGradientValid)
			{
				// The array reference is assigned, so both gradients read the same table.
				linearGradient = other.linearGradient;
				linearGradientValid = true;
			}


			// Adding through the collections fires the change handlers, which attach listeners to
			// the new stop copies.
			foreach (var stop in other.alphaStops)
				alphaStops.Add(new GradientStop<float>(stop));

			foreach (var stop in other.colorStops)
				colorStops.Add(new GradientStop<Color>(stop));
		}

		/// <summary>
		/// Default gradient runs from white to blue, opaque at both ends and half transparent in
		/// the middle.
		/// </summary>
		public ColorGradient()
		{
			alphaStops = new ObservableCollection<GradientStop<float>>();
			colorStops = new ObservableCollection<GradientStop<Color>>();

			alphaStops.CollectionChanged += OnAlphaCollectionChanged;
			colorStops.CollectionChanged += OnColorCollectionChanged;

			colorStops.Add(new GradientStop<Color>(0f, Color.White));
			colorStops.Add(new GradientStop<Color>(1f, Color.Blue));

			alphaStops.Add(new GradientStop<float>(0f, 1f));
			alphaStops.Add(new GradientStop<float>(0.5f, 0.5f));
			alphaStops.Add(new GradientStop<float>(1f, 1f));
		}

		public ColorGradient(Color color)
		{
			alphaStops = new ObservableCollection<GradientStop<float>>();
			colorStops = new ObservableCollection<GradientStop<Color>>();

			alphaStops.CollectionChanged += OnAlphaCollectionChanged;
			colorStops.CollectionChanged += OnColorCollectionChanged;

			// Alpha goes into its own stop and the colour stop is rebuilt from RGB alone; with
			// this single stop every position samples this colour.
			alphaStops.Add(new GradientStop<float>(0f, color.A / 255f));
			colorStops.Add(new GradientStop<Color>(0f, new Color(color.ToVector3())));
		}

		/// <summary>
		/// Chains to the single-colour constructor for the start stops, then adds the end stops at
		/// position 1.
		/// </summary>
		public ColorGradient(Color begin, Color final) : this(begin)
		{
			alphaStops.Add(new GradientStop<float>(1f, final.A / 255f));
			colorStops.Add(new GradientStop<Color>(1f, new Color(final.ToVector3())));
		}

		/// <summary>
		/// Excluded here because the stops are serialized through the private array properties
		/// below.
		/// </summary>
		[ContentSerializerIgnore]
		public IList<GradientStop<float>> AlphaStops { get { return alphaStops; } }

		[ContentSerializerIgnore]
		public IList<GradientStop<Color>> ColorStops { get { return colorStops; } }

		[ContentSerializerIgnore]
		public IList<GradientStop<Color>> Gradient
		{
			get
			{
				ValidateGradient();
				return gradient;
			}
		}

		public Color this[float t]
		{
			get { return Sample(t); }
		}

		/// <summary>
		/// Once a lookup table exists it is preferred over exact interpolation of the merged stops.
		/// </summary>
		public Color Sample(float t)
		{
			if (HasLinearGradient)
				return SampleLinear(t);

			return SampleInterpolated(t);
		}

		/// <summary>
		/// Maps f onto table indices and blends the two neighbours: with 100 entries, f = 0.5 gives
		/// raw index 49.5, so entries 49 and 50 are mixed half and half, while f = 1 gives index 99
		/// and returns the last entry. Inputs outside 0 to 1 are clamped first.
		/// </summary>
		private Color SampleLinear(float f)
		{
			f = MathHelper.Clamp(f, 0f, 1f);
			var indexRaw = f * (linearGradient.Length - 1);
			var index = (int)Math.Floor(indexRaw);
			var localInterpolation = indexRaw % 1f;
			if (index >= linearGradient.Length - 1)
				return linearGradient[linearGradient.Length - 1];

			return Color.Lerp(linearGradient[index], linearGradient[index + 1], localInterpolation);
		}

		/// <summary>
		/// Positions before the first merged stop or after the last return that end stop's colour;
		/// no clamping is needed.
		/// </summary>
		public Color SampleInterpolated(float t)
		{
			ValidateGradient();

			return FindInterpolation(t, gradient);
		}

		/// <summary>
		/// Fills the table from the merged stops at even steps: with maxSize 100 the step is 1/99,
		/// so entry 0 is position 0 and entry 99 is position 1. The table is a snapshot that later
		/// stop edits leave untouched until it is rebuilt or removed.
		/// </summary>
		public void CreateLinearGradient(int maxSize = 100)
		{
			ValidateGradient();

			linearGradient = new Color[maxSize];

			var step = 1f / (maxSize - 1);
			for (int i = 0; i < maxSize; i++)
				linearGradient[i] = FindInterpolation(step * i, gradient);

			linearGradientValid = true;
		}

		/// <summary>
		/// Sampling falls back to exact interpolation of the merged stops.
		/// </summary>
		public void RemoveLinearGradient()
		{
			linearGradient = null;
			linearGradientValid = false;
		}

		public bool HasLinearGradient
		{
			get { return linearGradientValid; }
		}

		public event PropertyChangedEventHandler PropertyChanged;
		public event PropertyChangingEventHandler PropertyChanging;

		/// <summary>
		/// Moves are ignored because the merge works on position-sorted copies, so collection order
		/// does not matter. New stops get listeners so editing them invalidates the cache; removed
		/// stops lose theirs.
		/// </summary>
		private void OnColorCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			if (e.Action == NotifyCollectionChangedAction.Move)
				return;

			if (e.NewItems != null)
				foreach (var item in e.NewItems.OfType<GradientStop<Color>>())
				{
					item.PropertyChanging += OnColorChanging;
					item.PropertyChanged += OnColorChanged;
				}

			if (e.OldItems != null)
				foreach (var item in e.OldItems.OfType<GradientStop<Color>>())
				{
					item.PropertyChanging -= OnColorChanging;
					item.PropertyChanged -= OnColorChanged;
				}

			InvalidateGradient();
		}

		/// <summary>
		/// Same bookkeeping as for colour stops, applied to the alpha collection.
		/// </summary>
		private void OnAlphaCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			if (e.Action == NotifyCollectionChangedAction.Move)
				return;

			if (e.NewItems != null)
				foreach (var item in e.NewItems.OfType<GradientStop<float>>())
				{
					item.PropertyChanging += OnAlphaChanging;
					item.PropertyChanged += OnAlphaChanged;
				}

			if (e.OldItems != null)
				foreach (var item in e.OldItems.OfType<GradientStop<float>>())
				{
					item.PropertyChanging -= OnAlphaChanging;
					item.PropertyChanged -= OnAlphaChanged;
				}

			InvalidateGradient();
		}

		public void OnPropertyChanging(PropertyChangingEventArgs e)
		{
			var handler = PropertyChanging;
			if (handler != null)
				handler(this, e);
		}

		public void OnPropertyChanged(PropertyChangedEventArgs e)
		{
			var handler = PropertyChanged;
			if (handler != null)
				handler(this, e);
		}

		/// <summary>
		/// Stop edits mark the merged list stale and re-raise the stop's event args with this
		/// gradient as sender.
		/// </summary>
		private void OnColorChanged(object sender, PropertyChangedEventArgs e)
		{
			InvalidateGradient();

			OnPropertyChanged(e);
		}

		private void OnColorChanging(object sender, PropertyChangingEventArgs e)
		{
			InvalidateGradient();

			OnPropertyChanging(e);
		}

		private void OnAlphaChanged(object sender, PropertyChangedEventArgs e)
		{
			InvalidateGradient();
			
			OnPropertyChanged(e);
		}

		private void OnAlphaChanging(object sender, PropertyChangingEventArgs e)
		{
			InvalidateGradient();

			OnPropertyChanging(e);
		}

		/// <summary>
		/// Double-checked locking: the flag is tested again inside the lock so a caller that waited
		/// skips a rebuild another caller already finished.
		/// </summary>
		private void ValidateGradient()
		{
			if (gradientValid) return;

			lock (gradient)
			{
				if (gradientValid) return;

				gradient.Clear();

				// Sorted copies are required because FindInterpolation binary-searches by
				// position.
				var colorStops = ColorStops.OrderBy(s => s.Position).ToList();
				var alphaStops = AlphaStops.OrderBy(s => s.Position).ToList();
				var colorIndex = 0;
				var alphaIndex = 0;
				// Merges the two sorted lists: each colour stop takes the alpha interpolated from
				// the alpha stops, each alpha stop takes the colour interpolated from the colour
				// stops, and on equal positions the alpha stop goes first. With the default stops
				// the result has five entries at 0, 0, 0.5, 1 and 1, the middle one being the
				// half-way mix of white and blue at alpha 0.5.
				while (colorIndex < colorStops.Count || alphaIndex < alphaStops.Count)
				{
					if (colorIndex < colorStops.Count && (alphaIndex >= alphaStops.Count || colorStops[colorIndex].Position < alphaStops[alphaIndex].Position))
					{
						var stop = colorStops[colorIndex++];
						var color = stop.Value;
						var alpha = FindInterpolation(stop.Position, alphaStops);
						gradient.Add(new GradientStop<Color>(stop.Position, new Color(new Vector4(color.ToVector3(), alpha))));
					}
					else
					{
						var stop = alphaStops[alphaIndex++];
						var color = FindInterpolation(stop.Position, colorStops);
						var alpha = stop.Value;
						gradient.Add(new GradientStop<Color>(stop.Position, new Color(new Vector4(color.ToVector3(), alpha))));
					}
				}

				gradientValid = true;
			}
		}

		private void InvalidateGradient()
		{
			gradientValid = false;
		}

		/// <summary>
		/// With no alpha stops both neighbours are null and the result is fully opaque; otherwise
		/// it is a straight linear blend.
		/// </summary>
		private static float FindInterpolation(float position, List<GradientStop<float>> gradient)
		{
			GradientStop<float> a, b;
			float t;

			FindInterpolation(position, gradient, out a, out b, out t);

			if (a == null && b == null)
				return 1f;

			return a.Value + (b.Value - a.Value) * t;
		}

		/// <summary>
		/// With no colour stops the result is Color.Transparent.
		/// </summary>
		private static Color FindInterpolation(float position, List<GradientStop<Color>> gradient)
		{
			GradientStop<Color> a, b;
			float t;

			FindInterpolation(position, gradient, out a, out b, out t);

			if (a == null && b == null)
				return Color.Transparent;

			return Color.Lerp(a.Value, b.Value, t);
		}
		/// <summary>
		/// Binary-searches the position-sorted list with a probe stop at the target position. An
		/// exact hit or a position past either end returns one stop twice with t = 0; otherwise the
		/// complement of the negative result is the first stop above the position. Example: stops
		/// at 0, 0.5 and 1 with position 0.25 give index 1, so a is the stop at 0, b the stop at
		/// 0.5 and t = 0.5. An empty list takes the end case and yields two nulls.
		/// </summary>
		private static void FindInterpolation<T>(float position, List<GradientStop<T>> gradient, out GradientStop<T> a, out GradientStop<T> b, out float t) where T : IEquatable<T>
		{
			Comparison<GradientStop<T>> comparison = (first, second) => first.Position.CompareTo(second.Position);
			var index = gradient.BinarySearch(new GradientStop<T>(position, default(T)), Comparer<GradientStop<T>>.Create(comparison));
			if (index >= 0)
			{
				a = gradient[index];
				b = gradient[index];
				t = 0f;
				return;
			}

			index = ~index;

			if (index == gradient.Count)
			{
				a = gradient.LastOrDefault();
				b = gradient.LastOrDefault();
				t = 0f;
				return;
			}

			if (index == 0)
			{
				a = gradient.FirstOrDefault();
				b = gradient.FirstOrDefault();
				t = 0f;
				return;
			}

			a = gradient[index - 1];
			b = gradient[index];
			t = (position - a.Position) / (b.Position - a.Position);
		}
		public object Clone()
		{
			return new ColorGradient(this);
		}

		/// <summary>
		/// The setter refills the observable collection through Add so each incoming stop gets its
		/// change listeners and the cache is invalidated.
		/// </summary>
		[ContentSerializer(ElementName = "AlphaStops", CollectionItemName = "Stop")]
		private GradientStop<float>[] SerializerAlphaStops
		{
			get
			{
				return alphaStops.ToArray();
			}
			set
			{
				alphaStops.Clear();
				value.NotNull().Foreach(alphaStops.Add);
			}
		}

		[ContentSerializer(ElementName = "ColorStops", CollectionItemName = "Stop")]
		private GradientStop<Color>[] SerializerColorStops
		{
			get
			{
				return colorStops.ToArray();
			}
			set
			{
				colorStops.Clear();
				value.NotNull().Foreach(colorStops.Add);
			}
		}

		/// <summary>
		/// Packs several gradients into one texture, one row per gradient or one column when
		/// vertical, each sampled at size evenly spaced positions from 0 to 1.
		/// </summary>
		public static Texture2D CreateTexture(GraphicsDevice graphicsDevice, IEnumerable<ColorGradient> gradients, int size, bool generateMipMaps = false, bool vertical = false)
		{
			var array = gradients.ToArray();
			var colors = new Color[size * array.Length];
			var step = 1f / (size - 1);
			for (int i = 0; i < array.Length; i++)
				for (int j = 0; j < size; j++)
					colors[vertical ? j * array.Length + i : i * size + j] = array[i][step * j];

			var texture = vertical ?
				new Texture2D(graphicsDevice, array.Length, size, generateMipMaps, SurfaceFormat.Color) :
				new Texture2D(graphicsDevice, size, array.Length, generateMipMaps, SurfaceFormat.Color);
			texture.SetData(colors);
			return texture;
		}
	}
}
