/*
 * Contract for a logger that collects snapshots between start and stop and hands them to a sink.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Component.Benchmark.Interfaces
{
    public interface IPerformanceLogger
    {
        List<Snapshot> Snapshots { get; }

        /// <summary>
        /// An interval of -1 means no automatic snapshots; PerformanceLogger starts its timer only
        /// for other values.
        /// </summary>
        Task StartMeasurement(string loggingContext, int snapshotIntervalInMs = -1, string snapShotName = "Start");
        Task CreateSnapshot(string snapshotName);
        Task StopMeasurement(string snapShotName = "Stop");

        void WriteSnapshots(string loggingContext, List<Snapshot> snapshots);
    }
}
