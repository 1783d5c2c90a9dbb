using System;
using System.Diagnostics;
using System.Threading.Tasks;
using Component.Benchmark.Enums;
using Component.Benchmark.Exceptions;
using Component.Benchmark.Interfaces;

namespace Component.Benchmark.Strategies
{
    /// <summary>
    /// Values are milliseconds since start. The stopwatch is restarted at each start, so a restart
    /// counts from zero again.
    /// </summary>
    public class TimelineMeasurementStrategy : IMeasurementStrategy
    {
        private bool _isStarted;
        private readonly Stopwatch _stopwatch = new Stopwatch();

        /// <summary>
        /// This function starts an start measurement.
        /// </summary>
        /// <exception cref="MeasurementAlreadyStartedException"></exception>
        public Task<Snapshot> Start(string snapshotName)
        {
            if (_isStarted)
            {
                throw new MeasurementAlreadyStartedException();
            }

            _isStarted = true;
            // Start reports 0 without reading the stopwatch.
            _stopwatch.Restart();

            return Task.FromResult(new Snapshot
            {
                SnapshotName = snapshotName,
                MeasuredValue = 0,
                TimeOfOccurrence = DateTime.UtcNow,
                MeasuredType = MeasurementType.Time
            });
        }

        /// <summary>
        /// This function creates an snapshot
        /// </summary>
        /// <exception cref="MeasurementNotStartedException"></exception>
        public Task<Snapshot> CreateSnapshot(string snapshotName)
        {
            if (!_isStarted)
            {
                throw new MeasurementNotStartedException();
            }

            return Task.FromResult(new Snapshot
            {
                SnapshotName = snapshotName,
                MeasuredValue = _stopwatch.Elapsed.TotalMilliseconds,
                TimeOfOccurrence = DateTime.UtcNow,
                MeasuredType = MeasurementType.Time
            });
        }

        /// <summary>
        /// This method stopes the measurement and create an snapshot.
        /// </summary>
        /// <exception cref="MeasurementNotStartedException"></exception>
        public Task<Snapshot> Stop(string snapshotName)
        {
            if (!_isStarted)
            {
                throw new MeasurementNotStartedException();
            }

            // Stopped before reading so the value is the final elapsed time.
            _stopwatch.Stop();
            _isStarted = false;

            return Task.FromResult(new Snapshot
            {
                SnapshotName = snapshotName,
                MeasuredValue = _stopwatch.Elapsed.TotalMilliseconds,
                TimeOfOccurrence = DateTime.UtcNow,
                MeasuredType = MeasurementType.Time
            });
        }
    }
}
