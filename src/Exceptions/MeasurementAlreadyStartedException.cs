/*
 * Thrown by strategies when Start is called while already started.
 */
using System;

namespace Component.Benchmark.Exceptions
{
    [Serializable]
    public class MeasurementAlreadyStartedException : Exception
    {
        public MeasurementAlreadyStartedException()
        {
        }
    }
}
