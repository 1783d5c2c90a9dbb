/*
 * A single measured data point with a name, time, value and kind, plus a conversion to string
 * pairs that the sinks log.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Component.Benchmark.Enums;

namespace Component.Benchmark
{
    [Serializable]
    public class Snapshot
    {
        public string SnapshotName { get; set; }
        public DateTime TimeOfOccurrence { get; set; }
        /// <summary>
        /// Defaults to -1 when a snapshot is built without a value.
        /// </summary>
        public double MeasuredValue { get; set; } = -1;
        public MeasurementType MeasuredType { get; set; }

        public Dictionary<string, string> ToDictionary()
        {
            // The time and value are formatted with the invariant culture, so the output does not
            // change with the machine's locale.
            return new Dictionary<string, string>
            {
                {nameof(SnapshotName), SnapshotName},
                {nameof(TimeOfOccurrence), TimeOfOccurrence.ToString(CultureInfo.InvariantCulture)},
                {nameof(MeasuredValue), MeasuredValue.ToString(CultureInfo.InvariantCulture)},
                {nameof(MeasuredType), MeasuredType.ToString()},
            };
        }
    }
}
