/*
 * Models an egg with spawn and die times and a current patch; changing the patch raises a
 * property-change event, and pickup by a giant raises PickedUp.
 */
using System;
using System.ComponentModel;
using Reus.Model.Giants;
using Reus.Settings.Model;

namespace Reus.Model.Eggs
{
	public class Egg : INotifyPropertyChanged<EggProperties>, INotifyPickupableItem
	{
		private readonly PropertyChangedEventCollection<EggProperties> propertyChangedEvents = new PropertyChangedEventCollection<EggProperties>();

		/// <summary>
		/// The planet argument is not used here; both times are stored exactly as given.
		/// </summary>
		public Egg(TimeSpan spawnTime, TimeSpan dieTime, Planet planet)
        {
		    DieTime = dieTime;
		    SpawnTime = spawnTime;
        }

		public Egg(Giant giant)
		{
			SpawnTime = giant.Planet.GameTime;
		    // A giant-made egg gets the largest possible die time, since no end time is supplied.
		    DieTime = TimeSpan.MaxValue;
		}

		public IPropertyChangedEventCollection<EggProperties> PropertyChanged { get { return propertyChangedEvents; } }

		public string Name { get; set; }

		private Patch patch;
		public Patch Patch
		{
			get { return patch; }
			set
			{
				var old = patch;
				// The new value is assigned first and then compared to the old reference, so
				// setting the same instance again raises no event.
				if (ReferenceEquals(patch = value, old)) return;

				propertyChangedEvents.InvokePropertyChanged(this, EggProperties.Patch);
			}
		}

		public TimeSpan SpawnTime { get; private set; }

        public TimeSpan DieTime { get; private set; }

        public event EventHandler<PickedUpEventArgs> PickedUp;

        void INotifyPickupableItem.PickedUp(Giant giant)
        {
            var handler = PickedUp;
            if (handler != null)
                handler(this, new PickedUpEventArgs(giant));
        }
    }
}
