using System.Collections.Generic;
using Component.Benchmark.Interfaces;
using Component.Core.Logging;
using Microsoft.Extensions.Logging;

namespace Component.Benchmark.Sinks
{
    /// <summary>
    /// Writes one structured log entry per snapshot, with its fields as custom dimensions.
    /// </summary>
    public class CustomDimensionLoggerSink : IPerformanceLoggerSink
    {
        private readonly ILogger _logger;

        public CustomDimensionLoggerSink(ILogger logger)
        {
            _logger = logger;
        }

        /// <summary>
        /// This logger sink implementation will export snapshots into output including custom dimensions and can be useful 
        /// to export these snapshots into Application Insights
        /// </summary>
        /// <param name="performanceLoggerName"></param>
        /// <param name="snapshots"></param>
        public void Write(string performanceLoggerName, List<Snapshot> snapshots)
        {
            foreach (var snapshot in snapshots)
            {
                // Every snapshot is logged at Information level.
                _logger.LogWithCustomDimensions(LogLevel.Information, performanceLoggerName, snapshot.ToDictionary());
            }
        }
    }
}
