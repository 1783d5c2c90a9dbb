/*
 * Output choices that the factory maps one-to-one to sink classes.
 */
namespace Component.Benchmark.Enums
{
    public enum SinkType
    {
        CustomDimensionLoggerSink,
        StaticLoggerSink
    }
}
