// Written here in place of the maker's own Component.Core.Logging package, which no registry
// serves: it holds only the method that CustomDimensionLoggerSink calls.
using System.Collections.Generic;
using Microsoft.Extensions.Logging;

namespace Component.Core.Logging
{
    public static class CustomDimensionLoggerExtensions
    {
        /// <summary>
        /// Writes one log entry at the given level. The message is taken as it is, not as a
        /// template; each pair becomes a key/value of the entry's state, which structured providers
        /// record as custom dimensions.
        /// </summary>
        public static void LogWithCustomDimensions(this ILogger logger, LogLevel logLevel, string message, Dictionary<string, string> customDimensions)
        {
            var state = new List<KeyValuePair<string, object>>();
            foreach (var customDimension in customDimensions)
            {
                state.Add(new KeyValuePair<string, object>(customDimension.Key, customDimension.Value));
            }

            logger.Log(logLevel, default(EventId), state, null, (_, __) => message);
        }
    }
}
