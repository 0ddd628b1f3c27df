/*
 * An ObservableCollection of IViewItem with no added members.
 */
using System.Collections.ObjectModel;

namespace Reus.Model
{
	public class ViewItemCollection : ObservableCollection<IViewItem>
	{
	}
}
