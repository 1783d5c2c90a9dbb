/*
 * Prints each snapshot to the console as one line with its key-value pairs and the logger name.
 */
using System;
using System.Collections.Generic;
using Component.Benchmark.Interfaces;

namespace Component.Benchmark.Sinks
{
    public class StaticLoggerSink : IPerformanceLoggerSink
    {
        public void Write(string performanceLoggerName, List<Snapshot> snapshots)
        {
            snapshots.ForEach(x =>
            {
                // string.Join on the dictionary prints each pair in the form [Key, Value].
                Console.WriteLine($"[Snapshot] {string.Join(", ", x.ToDictionary())} PerformanceLoggerName :: {performanceLoggerName}");
            });
        }
    }
}
