/*
 * Publishes one settings instance as the per-type static Global and raises GlobalChanged.
 */
using System;

namespace QuaviBex
{
	public class Settings<T> where T : Settings<T>
	{

		public static T Global { get; private set; }

		public void MakeGlobal()
		{
			Global = (T)this;
			OnGlobalChanged();
		}

		public static event EventHandler GlobalChanged;

		public static void OnGlobalChanged()
		{
			// The local copy guards against an unsubscribe between the null check and the call.
			EventHandler handler = GlobalChanged;
			if (handler != null)
				handler(null, EventArgs.Empty);
		}
	}
}
