/*
 * Creates loggers either from enum choices or from generic type arguments, and looks up or removes
 * named loggers held in the pool.
 */
using Component.Benchmark.Enums;

namespace Component.Benchmark.Interfaces
{
    public interface IPerformanceLoggerFactory
    {
        /// <summary>
        /// An empty name keeps the logger out of the pool, so it cannot be looked up later.
        /// </summary>
        IPerformanceLogger CreatePerformanceLogger(MeasurementType measurementType, SinkType sinkType, string name = "");
        IPerformanceLogger CreatePerformanceLogger<TCategory, TStrategy, TSinkType>();

        bool TryGetPerformanceLogger(string loggerName, out IPerformanceLogger performanceLogger);
        void DestroyAllPerformanceLoggers();
        void DestroyPerformanceLogger(string loggerName);
    }
}
