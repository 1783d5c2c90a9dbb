/*
 * Holds named performance loggers in a dictionary and builds new ones around a given strategy and
 * sink. Creation always returns a fresh PerformanceLogger. Only a non-empty name puts it in the
 * dictionary, where it replaces any logger already stored under that name. Removing a logger
 * starts its stop without awaiting it, so the stop and its sink write may finish after removal
 * returns.
 */
using System.Collections.Generic;
using Component.Benchmark.Interfaces;

namespace Component.Benchmark
{
    internal class PerformanceLoggerPool : IPerformanceLoggerPool
    {
        private readonly Dictionary<string, IPerformanceLogger> _performanceLoggers = new Dictionary<string, IPerformanceLogger>();
        public IPerformanceLogger CreatePerformanceLogger(IMeasurementStrategy measurementStrategy, IPerformanceLoggerSink performanceLoggerSink, string loggerName = "")
        {
            return CreatePerformanceLoggerPrivate(measurementStrategy, performanceLoggerSink, loggerName);
        }

        private PerformanceLogger CreatePerformanceLoggerPrivate(IMeasurementStrategy measurementStrategy, IPerformanceLoggerSink performanceLoggerSink, string loggerName = "")
        {
            var performanceLogger = new PerformanceLogger(performanceLoggerSink, measurementStrategy);

            if (!string.IsNullOrEmpty(loggerName))
            {
                // An existing logger under this name is stopped and removed first, so the Add
                // below does not throw on a duplicate key.
                if (_performanceLoggers.TryGetValue(loggerName, out _))
                {
                    DestroyPerformanceLogger(loggerName);
                }

                _performanceLoggers.Add(loggerName, performanceLogger);
            }

            return performanceLogger;
        }

        public bool TryGetPerformanceLogger(string loggerName, out IPerformanceLogger performanceLogger)
        {
            return _performanceLoggers.TryGetValue(loggerName, out performanceLogger);
        }

        public void DestroyPerformanceLogger(string loggerName)
        {
            if (_performanceLoggers.TryGetValue(loggerName, out var performanceLogger))
            {
                // Any exception from the stop is caught and printed by FireAndForgetSafeAsync
                // instead of reaching the caller.
                performanceLogger.StopMeasurement().FireAndForgetSafeAsync();
                _performanceLoggers.Remove(loggerName);
            }
        }

        public void DestroyAllPerformanceLoggers()
        {
            // The keys are copied first because DestroyPerformanceLogger removes entries, and
            // changing the dictionary while enumerating it would throw.
            foreach (var loggerName in new List<string>(_performanceLoggers.Keys))
            {
                DestroyPerformanceLogger(loggerName);
            }
        }

        public IPerformanceLogger CreateTypedPerformanceLogger(IMeasurementStrategy measurementStrategy, IPerformanceLoggerSink performanceLoggerSink, string name = "")
        {
            return CreatePerformanceLoggerPrivate(measurementStrategy, performanceLoggerSink, name);
        }
    }
}
