/*
 * Counts events between start and stop. Each start and each snapshot increments a counter, while
 * stop reports the current count without adding one and then resets it. A flag enforces the call
 * order: a repeated start throws, and so does a snapshot or stop made while stopped. For example,
 * start, two snapshots and stop give the values 1, 2, 3 and 3.
 */
using System;
using System.Threading.Tasks;
using Component.Benchmark.Enums;
using Component.Benchmark.Exceptions;
using Component.Benchmark.Interfaces;

namespace Component.Benchmark.Strategies
{
    public class CounterMeasurementStrategy: IMeasurementStrategy
    {
        private bool _isStarted;
        private int _counter;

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
            // The start itself counts as the first event, so a fresh start reports 1.
            _counter++;

            return Task.FromResult(new Snapshot
            {
                SnapshotName = snapshotName,
                MeasuredValue = _counter,
                TimeOfOccurrence = DateTime.UtcNow,
                MeasuredType = MeasurementType.Count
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

            _counter++;

            return Task.FromResult(new Snapshot
            {
                SnapshotName = snapshotName,
                MeasuredValue = _counter,
                TimeOfOccurrence = DateTime.UtcNow,
                MeasuredType = MeasurementType.Count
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

            var result = new Snapshot
            {
                SnapshotName = snapshotName,
                MeasuredValue = _counter,
                TimeOfOccurrence = DateTime.UtcNow,
                MeasuredType = MeasurementType.Count
            };

            // Resetting here makes the next start count from 1 again; the stop snapshot was built
            // before the reset, so it keeps the final count.
            _counter = 0;
            _isStarted = false;

            return Task.FromResult(result);
        }
    }
}
