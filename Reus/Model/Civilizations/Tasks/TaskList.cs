/*
 * An observable collection of tasks that adds no members of its own.
 */
using System.Collections.ObjectModel;

namespace Reus.Model.Civilizations.Tasks
{
	public class TaskList : ObservableCollection<AbstractTask>
	{

	}
}
