/*
 * Gets or sets a change handler for each key of struct type T.
 */
using System;

namespace Reus.Model
{
	public interface IPropertyChangedEventCollection<T> where T : struct
	{
		EventHandler<PropertyChangedEventArgs<T>> this[
			T index]
		{
			get;
			set;
		}
	}
}
