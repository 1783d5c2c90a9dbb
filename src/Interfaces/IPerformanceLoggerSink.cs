/*
 * Receives the snapshot list that PerformanceLogger passes on when a measurement stops.
 */
using System.Collections.Generic;

namespace Component.Benchmark.Interfaces
{
    public interface IPerformanceLoggerSink
    {
        void Write(string performanceLoggerName, List<Snapshot> snapshots);
    }
}
