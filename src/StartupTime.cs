using System;
using System.Collections.Generic;
using System.Diagnostics;
using Component.Benchmark.Enums;

namespace Component.Benchmark
{
    /// <summary>
    /// This is a static only usage of the Measurement. In the moment it should be only used as a static usage but try to avoid
    /// this usage as hardest as you can
    ///
    /// Snapshots will represent the state at point of occurrence.
    /// </summary>
    public static class StartupTime
    {
        /// <summary>
        /// One shared stopwatch for the whole process; there is no locking, so calls from several
        /// threads can interleave.
        /// </summary>
        public static Stopwatch StopWatch { get; set; } = new Stopwatch();

        /// <summary>
        /// Only available to read
        /// </summary>
        public static List<Snapshot> Snapshots { get; } = new List<Snapshot>();

        public static bool IsActive { get; set; }

        private const string SnapshotStart = "Start";
        private const string SnapshotStop = "Stop";

        /// <summary>
        /// By default a "Start" Snapshot will be measured.
        /// All measurements will be transferred to an correspondent <see cref="Snapshot"/>.
        /// </summary>
        /// <param name="snapshotName">A user defined name of the snapshot.</param>
        public static void StartMeasurement(string snapshotName = SnapshotStart)
        {
            if (IsActive)
            {
                // At the moment started again
                return;
            }

            IsActive = true;
            // Start runs before the first snapshot so the start snapshot reads close to 0 ms.
            StopWatch.Start();

            CreateSnapshot(snapshotName);
        }

        /// <summary>
        /// In the moment created snapshot represents an measurement in particular time (Snapshot)
        /// </summary>
        public static void CreateSnapshot(string snapshotName)
        {
            // Snapshots taken while inactive are dropped silently.
            if (!IsActive)
            {
                return;
            }

            // Values are milliseconds since start, for example 1500.25 for one and a half seconds.
            // Local time is used here, unlike the UTC time in the strategies.
            Snapshots.Add(new Snapshot
            {
                SnapshotName = snapshotName,
                MeasuredType = MeasurementType.Time,
                MeasuredValue = StopWatch.Elapsed.TotalMilliseconds,
                TimeOfOccurrence = DateTime.Now
            });
        }

        /// <summary>
        /// By default a "Stop" Snapshot will be measured. The datapoint
        /// will be transfered to an respective <see cref="Snapshot"/>
        /// </summary>
        public static void StopMeasurement (string snapshotName = SnapshotStop)
        {
            if (!IsActive)
            {
                // At the moment not in the active state
                return;
            }

            // The stop snapshot is taken before the reset so it still holds the full elapsed time.
            CreateSnapshot(snapshotName);
            StopWatch.Stop();
            // Reset makes the next start count from zero.
            StopWatch.Reset();
            IsActive = false;
        }
    }
}
