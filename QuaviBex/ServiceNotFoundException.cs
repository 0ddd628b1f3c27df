/*
 * Exception whose message names the service that could not be found.
 */
using System;

namespace QuaviBex
{
	[Serializable]
	public class ServiceNotFoundException : Exception
	{
		public ServiceNotFoundException(string service)
			: base("The service " + service + " could not be found.") { }
	}
}
