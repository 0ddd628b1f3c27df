/*
 * Holds a named, observable list of objectives that raises change notifications as objectives are
 * added or removed.
 */
namespace Reus.Model.MissionBoard
{
    using System.Collections.ObjectModel;

    using QuaviBex;

    public class MissionBoard : ObservableCollection<Objective>, INamedObject
    {
        public MissionBoard(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }
}
