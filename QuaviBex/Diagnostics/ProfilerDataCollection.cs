/*
 * Groups the profiler entries for one thread, keyed by name, and records that thread's name and
 * managed id at creation. Reset clears every entry's figures, and Dump renders them as a
 * fixed-width text table.
 */
using System.Linq;
using System.Text;
using System.Threading;
using QuaviBex.Collections;

namespace QuaviBex.Diagnostics
{
    public class ProfilerDataCollection : NamedObjectCollection<ProfilerData>
    {

        public string ThreadName { get; private set; }
        public int ThreadId { get; private set; }


        internal ProfilerDataCollection(Thread thread)
        {
            this.ThreadName = thread.Name;
            this.ThreadId = thread.ManagedThreadId;
        }

        internal void Reset()
        {
            foreach (var profilerData in this)
                profilerData.Reset();
        }

        internal string Dump()
        {
            StringBuilder sb = new StringBuilder();
            // Writes a header such as "Thread: Main (#1)". A thread with no name shows an empty
            // name here.
            sb.AppendLine(string.Format("Thread: {0} (#{1})", ThreadName, ThreadId));
            sb.AppendLine("Name                                  Calls        Sum        Min        Avg        Max Description");
            sb.AppendLine("---------------------------------------------------------------------------------------------------");

            foreach (var value in this)
            {
                // Columns pad to the header widths: 37 for the name, 6 for calls and 11 each for
                // the four timings, which have three decimals. Longer values are not cut and push
                // later columns right.
                sb.Append(value.Name.PadRight(37));
                sb.Append(value.Count.ToString().PadLeft(6));
                sb.Append(value.Sum.ToString("F3").PadLeft(11));
                sb.Append(value.Minimum.ToString("F3").PadLeft(11));
                sb.Append(value.Average.ToString("F3").PadLeft(11));
                sb.Append(value.Maximum.ToString("F3").PadLeft(11));
                sb.AppendLine();
            }

            return sb.ToString();
        }


    }
}
