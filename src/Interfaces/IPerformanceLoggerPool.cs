/*
 * Internal registry behind the factory: it creates loggers and keeps those given a non-empty name
 * for later lookup or removal.
 */
namespace Component.Benchmark.Interfaces
{
    internal interface IPerformanceLoggerPool
    {
        IPerformanceLogger CreatePerformanceLogger(IMeasurementStrategy measurementStrategy, IPerformanceLoggerSink performanceLoggerSink, string loggerName = "");
        IPerformanceLogger CreateTypedPerformanceLogger(IMeasurementStrategy measurementStrategy, IPerformanceLoggerSink performanceLoggerSink, string name = "");
        bool TryGetPerformanceLogger(string loggerName, out IPerformanceLogger performanceLogger);
        void DestroyAllPerformanceLoggers();
        /// <summary>
        /// Removing a logger also starts stopping its measurement, without waiting for that stop to
        /// finish.
        /// </summary>
        void DestroyPerformanceLogger(string loggerName);
    }
}
