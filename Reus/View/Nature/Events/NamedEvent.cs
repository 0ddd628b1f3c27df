/*
 * Pairs an event with the name that identifies it.
 */
using System;
using Reus.View.Nature.Events.Actions;
using QuaviBex;

namespace Reus.View.Nature.Events
{
	internal class NamedEvent : INamedObject
	{
		public String Name { get; set; }

		public IEvent Event { get; set; }
	}
}
