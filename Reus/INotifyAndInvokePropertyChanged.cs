/*
 * Property-change contracts keyed by a struct T: one exposes an event collection, the other also
 * lets callers raise changes.
 */
namespace Reus
{
	public interface INotifyAndInvokePropertyChanged<T> : INotifyPropertyChanged<T> where T : struct
	{
		void InvokePropertyChanged(T property);
	}

	public interface INotifyPropertyChanged<T> where T : struct
	{
		Model.IPropertyChangedEventCollection<T> PropertyChanged { get; }
	}
}
