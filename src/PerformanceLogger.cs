using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Component.Benchmark.Interfaces;
using Microsoft.Extensions.Logging;

namespace Component.Benchmark
{
    public class PerformanceLogger : IPerformanceLogger
    {
        /// <summary>
        /// Cleared at each start and appended by the timer task, so readers may see a list still
        /// growing while a measurement runs.
        /// </summary>
        public List<Snapshot> Snapshots { get; private set; } = new List<Snapshot>();

        public bool IsActive { get; private set; }

        private readonly IPerformanceLoggerSink _performanceLoggerSink;

        private readonly IMeasurementStrategy _measurementStrategy;

        /// <summary>
        /// A new source for each start, so a stop ends only that start's interval timer.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource = new CancellationTokenSource();

        private readonly object _lockSnapshotList = new object();

        private string _loggingContext = string.Empty;

        public PerformanceLogger(IPerformanceLoggerSink performanceLoggerSink, IMeasurementStrategy measurementStrategy)
        {
            _measurementStrategy = measurementStrategy;
            _performanceLoggerSink = performanceLoggerSink;
        }

        /// <summary>
        /// An interval of -1 means no automatic snapshots. A second start while active is ignored,
        /// not restarted.
        /// </summary>
        public async Task StartMeasurement(string loggingContext, int snapshotIntervalInMs = -1, string snapShotName = "Start")
        {
            if (IsActive)
            {
                // At the moment started again
                return;
            }

            // Set before the awaits so a call racing in during start sees the logger as active and
            // returns.
            IsActive = true;

            if (Snapshots.Count != 0)
            {
                Snapshots.Clear();
            }

            _loggingContext = loggingContext;
            _cancellationTokenSource = new CancellationTokenSource();

            var startSnapshot = await _measurementStrategy.Start(snapShotName);
            Snapshots.Add(startSnapshot);

            // Interval snapshots are named Automatic_0, Automatic_1 and so on, counted per start.
            if (snapshotIntervalInMs != -1)
            {
                StartTimer(snapshotIntervalInMs, _cancellationTokenSource.Token);
            }
        }

        /// <summary>
        /// Ignored when inactive, which also drops timer ticks that land after stop; the check is
        /// repeated under the lock for a tick that was already past it when stop ran.
        /// </summary>
        public async Task CreateSnapshot(string snapshotName)
        {
            if (!IsActive)
            {
                return;
            }

            // The strategy is awaited outside the lock; only the list append is guarded.
            var snapshot = await _measurementStrategy.CreateSnapshot(snapshotName);
            lock (_lockSnapshotList)
            {
                if (IsActive)
                {
                    Snapshots.Add(snapshot);
                }
            }
        }

        public async Task StopMeasurement(string snapShotName = "Stop")
        {
            if (!IsActive)
            {
                // At the moment not in active state
                return;
            }

            // Cancel before the stop snapshot so the timer loop ends and a pending delay throws
            // instead of adding another snapshot.
            _cancellationTokenSource.Cancel();

            var endSnapshot = await _measurementStrategy.Stop(snapShotName);

            // Snapshots are written once, at stop, under the lock that a timer tick appends under;
            // the list is kept until the next start clears it.
            lock (_lockSnapshotList)
            {
                Snapshots.Add(endSnapshot);
                WriteSnapshots(_loggingContext, Snapshots);
                IsActive = false;
            }
        }

        private void StartTimer(int interval, CancellationToken cancellationToken)
        {
            // Runs unobserved; the cancellation exception from the delay ends the loop and is not
            // surfaced to the caller.
            Task.Factory.StartNew(async () =>
            {
                int counter = 0;
                do
                {
                    await Task.Delay(interval, cancellationToken);
                    await CreateSnapshot($"Automatic_{counter}");
                    counter++;
                } while (!cancellationToken.IsCancellationRequested);

            }, cancellationToken);
        }

        /// <summary>
        /// The context is prefixed with "[PERFORMANCE] " before it reaches the sink.
        /// </summary>
        public void WriteSnapshots(string loggingContext, List<Snapshot> snapshots)
        {
            _performanceLoggerSink.Write($"[PERFORMANCE] {loggingContext}", snapshots);
        }
    }
}
