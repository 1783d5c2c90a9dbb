/*
 * Measurement kinds; the factory builds strategies only for Time and Count, and throws for others.
 */
namespace Component.Benchmark.Enums
{
    public enum MeasurementType
    {
        Time,
        Count,
        CpuUsage,
        MemoryUsage,
        BatteryUsage,
        NetworkUsage,
    }
}
