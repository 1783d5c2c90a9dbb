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
                // Snapshot does not override ToString, so this prints the type name, not its
                // values.
                Console.WriteLine($"[Snapshot] {x} PerformanceLoggerName :: {performanceLoggerName}");
            });
        }
    }
}
