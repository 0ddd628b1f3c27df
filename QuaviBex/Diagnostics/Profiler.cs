/*
 * Collects named timings and values per thread. Each managed thread id maps to its own
 * ProfilerDataCollection, created on first use under a shared lock, and names are looked up in the
 * calling thread's collection. Start, Stop and the Reset overloads are compiled only into builds
 * that define DEV; elsewhere their calls disappear. A stopwatch started in the static constructor
 * gives one process-wide clock.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading;

namespace QuaviBex.Diagnostics
{
	public static class Profiler
	{
		public static Stopwatch Stopwatch
		{
			get { return stopWatch; }
		}

		static Profiler()
		{
			threadCollection = new Dictionary<int, ProfilerDataCollection>(Environment.ProcessorCount);
			ClearAll();
			stopWatch = Stopwatch.StartNew();
		}

		public static void AddValue(string name, double value)
		{
			Get(name).AddValue(value);
		}

		public static void ClearAll()
		{
			lock (syncRoot)
			{
				// Replacing the dictionary drops every thread's collection, and each thread gets a
				// fresh one on its next call.
				threadCollection = new Dictionary<int, ProfilerDataCollection>(Environment.ProcessorCount);
			}
		}

		public static ProfilerData Get(string name)
		{
			var collection = Get();
			ProfilerData data;
			if (!collection.TryGet(name, out data))
			{
				data = new ProfilerData(name);
				collection.Add(data);
			}
			return data;
		}

		public static ProfilerData[] GetAll(string name)
		{
			lock (syncRoot)
			{
				// Gives one entry per thread that has recorded this name and skips threads that
				// never used it.
				return threadCollection
					.Select(p =>
					{
						ProfilerData data = null;
						p.Value.TryGet(name, out data);
						return data;
					})
					.Where(p => p != null)
					.ToArray();
			}
		}

		public static ProfilerDataCollection Get(Thread thread)
		{
			lock (syncRoot)
			{
				ProfilerDataCollection collection;
				if (!threadCollection.TryGetValue(thread.ManagedThreadId, out collection))
				{
					collection = new ProfilerDataCollection(thread);
					threadCollection.Add(thread.ManagedThreadId, collection);
				}
				return collection;
			}
		}

		public static ProfilerDataCollection Get()
		{
			return Get(Thread.CurrentThread);
		}

		[System.Diagnostics.Conditional("DEV")]
		public static void Reset()
		{
			Get().Reset();
		}

		[System.Diagnostics.Conditional("DEV")]
		public static void Reset(Thread thread)
		{
			Get(thread).Reset();
		}

		[System.Diagnostics.Conditional("DEV")]
		public static void Reset(string name)
		{
			Get(name).Reset();
		}

		[System.Diagnostics.Conditional("DEV")]
		public static void Start(string name)
		{
			Get(name).Start();
		}

		[System.Diagnostics.Conditional("DEV")]
		public static void Stop(string name)
		{
			Get(name).Stop();
		}

		public static string DumpAll()
		{
			var builder = new StringBuilder();
			var needsSeparation = false;
			ProfilerDataCollection[] collections;
			lock (syncRoot)
			{
				collections = threadCollection.Values.ToArray();
			}
			foreach (var collection in collections)
			{
				// Adds a line break between consecutive dumps, none before the first.
				if (needsSeparation)
				{
					builder.AppendLine();
				}

				needsSeparation = true;
				builder.Append(collection.Dump());
			}
			return builder.ToString();
		}

		private static Stopwatch stopWatch;
		private static Dictionary<int, ProfilerDataCollection> threadCollection;
		private static readonly object syncRoot = new object();
	}
}
