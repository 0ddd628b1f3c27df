/*
 * Accumulates timing samples in seconds, measured with Profiler.Stopwatch between Start and Stop
 * or passed in through AddValue, and exposes them in milliseconds. Before the first sample,
 * minimum, maximum and last are NaN, and Average is 0/0, which is also NaN. For example, samples
 * of 0.002 and 0.004 s give Sum 6, Average 3, Minimum 2 and Maximum 4.
 */
using System;
using System.Linq;

namespace QuaviBex.Diagnostics
{
    public class ProfilerData : INamedObject
    {
        double sum;
        double min = double.NaN;
        double max = double.NaN;
        double last = double.NaN;
        long count;

        public double Sum { get { return sum * 1000.0; } }
        public long Count { get { return count; } }
        public double Average { get { return sum / count * 1000.0; } }
        public double Minimum { get { return min * 1000.0; } }
        public double Maximum { get { return max * 1000.0; } }
        public double Last { get { return last * 1000.0; } }


        /// <summary>
        /// Holds -1 when no start time is recorded; Reset and Stop both set it back to this value.
        /// </summary>
        double startTime = -1;

        internal ProfilerData(string name)
        {
            this.Name = name;
            Reset();
        }

        public void Reset()
        {
            sum = 0;
            count = 0;
            min = double.NaN;
            max = double.NaN;
            last = double.NaN;
            startTime = -1;
        }

        internal void Start()
        {
            startTime = Profiler.Stopwatch.Elapsed.TotalSeconds;
        }

        internal void Stop()
        {
            var endTime = Profiler.Stopwatch.Elapsed.TotalSeconds;
            AddValue(endTime - startTime);
            startTime = -1;
        }

        internal void AddValue(double totalSeconds)
        {
            // The first sample seeds the statistics directly because Math.Min and Math.Max would
            // keep returning NaN against the initial NaN values.
            if (count == 0)
            {
                sum = totalSeconds;
                min = totalSeconds;
                max = totalSeconds;
                last = totalSeconds;
            }
            else
            {
                sum += totalSeconds;
                min = Math.Min(totalSeconds, min);
                max = Math.Max(totalSeconds, max);
                last = totalSeconds;
            }
            count++;
        }


        public string Name { get; private set; }
    }
}
