/*
 * Adapts a performance logger to generic type arguments so the DI container can supply one for
 * each type combination. The constructor asks the factory for a logger built from those arguments,
 * and every member forwards to that inner logger. Snapshots reads through to the inner logger's
 * list, so it reflects whatever that logger has recorded so far.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Component.Benchmark.Interfaces;

namespace Component.Benchmark
{
    public class PerformanceLoggerOfT<TCategory, TStrategy, TSinkType> : IPerformanceLogger<TCategory, TStrategy, TSinkType>
    {
        public List<Snapshot> Snapshots => _performanceLogger.Snapshots;

        private readonly IPerformanceLogger _performanceLogger;

        public PerformanceLoggerOfT(IPerformanceLoggerFactory factory)
        {
            if (factory == null)
                throw new ArgumentNullException(nameof(factory));

            // The generic factory path passes no name to the pool, so this logger is never stored
            // there and cannot be found with TryGetPerformanceLogger.
            _performanceLogger = factory.CreatePerformanceLogger<TCategory, TStrategy, TSinkType>();
        }

        public async Task CreateSnapshot(string snapshotName)
        {
            await _performanceLogger.CreateSnapshot(snapshotName);
        }

        public async Task StartMeasurement(string loggingContext, int snapshotIntervalInMs = -1, string snapShotName = "Start")
        {
            await _performanceLogger.StartMeasurement(loggingContext, snapshotIntervalInMs, snapShotName);
        }

        public async Task StopMeasurement(string snapShotName = "Stop")
        {
            await _performanceLogger.StopMeasurement(snapShotName);
        }

        public void WriteSnapshots(string loggingContext, List<Snapshot> snapshots)
        {
            _performanceLogger.WriteSnapshots(loggingContext,snapshots);
        }
    }
}
