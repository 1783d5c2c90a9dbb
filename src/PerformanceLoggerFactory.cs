using System;
using Component.Benchmark.Enums;
using Component.Benchmark.Interfaces;

using Component.Benchmark.Sinks;
using Component.Benchmark.Strategies;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace Component.Benchmark
{
    /// <summary>
    /// Turns enum choices into strategy and sink types and hands construction to the pool. Each
    /// call builds a fresh strategy and sink.
    /// </summary>
    internal class PerformanceLoggerFactory : IPerformanceLoggerFactory
    {
        private readonly IPerformanceLoggerPool _performanceLoggerPool;

        private readonly ILogger<PerformanceLoggerFactory> _logger;

        /// <summary>
        /// The constructor for the performance logger factory
        /// </summary>
        /// <param name="performanceLoggerPool">A performance logger pool.</param>
        /// <param name="logger">This parameter is used only for <see cref="CustomDimensionLoggerSink"/></param>
        public PerformanceLoggerFactory(
            IPerformanceLoggerPool performanceLoggerPool, 
            ILogger<PerformanceLoggerFactory> logger)
        {
            _performanceLoggerPool = performanceLoggerPool;
            _logger = logger;
        }

        /// <summary>
        /// Creates a new static performance logger that originates from the <see cref="PerformanceLoggerPool"/>.
        /// With that you can very easily create the respective <see cref="PerformanceLogger"/> and control the static context.
        /// A particular place in the code can be marked very easily. The static measurement and log methods are the best
        /// choice.
        /// </summary>
        /// <param name="measurementType">You can select the respective measurementType you want to use for your Performance logger</param>
        /// <param name="sinkType">Depending of the desired output of the logging, you can use the "SinkType"</param>
        /// <param name="name">The optional name of a performance logger, will be used to identify the logger in the pool.
        /// The reusage of a logger can be handy to find performance issues in code.</param>
        /// <returns>A performance logger.</returns>
        /// <exception cref="NotImplementedException"></exception>
        public IPerformanceLogger CreatePerformanceLogger(MeasurementType measurementType, SinkType sinkType, string name = "")
        {
            // Unknown enum values throw NotImplementedException here, before any object is
            // created.
            var measurementStrategyImplementationType = SelectStrategyImplementation(measurementType);
            var sinkImplementationType = SelectLogSinkImplementation(sinkType);

            return CreatePerformanceLogger(measurementStrategyImplementationType, sinkImplementationType, name);
        }

        private IPerformanceLogger CreatePerformanceLogger(Type measurementStrategyType, Type sinkType, string name)
        {
            // Strategies need a public parameterless constructor.
            var instanceMeasureStrategy = (IMeasurementStrategy) Activator.CreateInstance(measurementStrategyType);

            IPerformanceLoggerSink sinkImplementation;

            // Only StaticLoggerSink takes no arguments; every other sink gets this factory's
            // logger, so its log category is PerformanceLoggerFactory.
            if (sinkType == typeof(StaticLoggerSink))
            {
                sinkImplementation = (IPerformanceLoggerSink) Activator.CreateInstance(sinkType);
            }
            else
            {
                sinkImplementation = (IPerformanceLoggerSink) Activator.CreateInstance(sinkType, _logger);
            }

            return _performanceLoggerPool.CreatePerformanceLogger(instanceMeasureStrategy, sinkImplementation, name);
        }

        /// <summary>
        /// Sinks made here log under TCategory instead of the factory category. The result is never
        /// named, so it is not kept in the pool.
        /// </summary>
        public IPerformanceLogger CreatePerformanceLogger<TCategory, TStrategy, TSinkType>()
        {
            // Needs Startup.Configure to have run first; otherwise ServiceProvider is null and
            // this throws.
            var logger = Startup.ServiceProvider.GetService<ILogger<TCategory>>();
            var instanceMeasureStrategy = (IMeasurementStrategy) Activator.CreateInstance(typeof(TStrategy));

            IPerformanceLoggerSink sinkImplementation;
            // Compared by full type name; only CustomDimensionLoggerSink receives the logger, all
            // others need a parameterless constructor.
            if (typeof(TSinkType).FullName == typeof(CustomDimensionLoggerSink).FullName)
            {
                sinkImplementation = (IPerformanceLoggerSink) Activator.CreateInstance(typeof(TSinkType), logger);
            } else
            {
                sinkImplementation = (IPerformanceLoggerSink) Activator.CreateInstance(typeof(TSinkType));
            }

            return _performanceLoggerPool.CreatePerformanceLogger(instanceMeasureStrategy, sinkImplementation);
        }

        public bool TryGetPerformanceLogger(string loggerName, out IPerformanceLogger performanceLogger)
        {
            return _performanceLoggerPool.TryGetPerformanceLogger(loggerName, out performanceLogger);
        }

        public void DestroyPerformanceLogger(string loggerName)
        {
            _performanceLoggerPool.DestroyPerformanceLogger(loggerName);
        }

        public void DestroyAllPerformanceLoggers()
        {
            _performanceLoggerPool.DestroyAllPerformanceLoggers();
        }

        /// <summary>
        /// Only Time and Count have strategies; the other MeasurementType values throw.
        /// </summary>
        private Type SelectStrategyImplementation(MeasurementType measurementType)
        {
            switch (measurementType)
            {
                case MeasurementType.Time:
                    return typeof(TimelineMeasurementStrategy);
                case MeasurementType.Count:
                    return typeof(CounterMeasurementStrategy);
                default:
                    throw new NotImplementedException($"Unknown measurement type: {measurementType}");
            }
        }

        private Type SelectLogSinkImplementation(SinkType sinkType)
        {
            switch (sinkType)
            {
                case SinkType.CustomDimensionLoggerSink:
                    return typeof(CustomDimensionLoggerSink);
                case SinkType.StaticLoggerSink:
                    return typeof(StaticLoggerSink);
                default:
                    throw new NotImplementedException($"Unknown sink type: {sinkType}");
            }
        }
    }
}
