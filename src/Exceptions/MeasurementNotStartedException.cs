/*
 * Thrown by strategies on a snapshot or stop before a start.
 */
using System;

namespace Component.Benchmark.Exceptions
{
    [Serializable]
    public class MeasurementNotStartedException : Exception
    {
        public MeasurementNotStartedException()
        {
        }
    }
}
