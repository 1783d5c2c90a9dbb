using System.Threading.Tasks;
using Component.Benchmark.Enums;
using Component.Benchmark.Interfaces;
using Component.Benchmark.Sinks;
using Component.Benchmark.Strategies;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace Component.Benchmark.Example
{
    /// <summary>
    /// Wires the library as an application does and runs each kind of logger once. The console
    /// sink prints plain lines; the custom-dimension sink's entries come out as JSON.
    /// </summary>
    public class Program
    {
        public static async Task Main()
        {
            StartupTime.StartMeasurement();

            var services = new ServiceCollection();
            services.AddLogging(builder => builder.AddJsonConsole());
            Startup.ConfigureServices(services);

            using (var provider = services.BuildServiceProvider())
            {
                Startup.Configure(provider);
                var factory = provider.GetRequiredService<IPerformanceLoggerFactory>();
                StartupTime.CreateSnapshot("Configured");

                // A named Time logger that also takes a snapshot every 50 ms.
                var timeLogger = factory.CreatePerformanceLogger(MeasurementType.Time, SinkType.StaticLoggerSink, "checkout");
                await timeLogger.StartMeasurement("checkout page", 50);
                await Task.Delay(120);
                await timeLogger.CreateSnapshot("db-query");
                await Task.Delay(60);
                await timeLogger.CreateSnapshot("render");
                await timeLogger.StopMeasurement();

                // A Count logger, left running: DestroyAllPerformanceLoggers stops and writes it.
                var countLogger = factory.CreatePerformanceLogger(MeasurementType.Count, SinkType.CustomDimensionLoggerSink, "requests");
                await countLogger.StartMeasurement("incoming requests");
                await countLogger.CreateSnapshot("request");
                await countLogger.CreateSnapshot("request");

                // A typed logger from the container, logging under this class's category.
                var typedLogger = provider.GetRequiredService<IPerformanceLogger<Program, TimelineMeasurementStrategy, CustomDimensionLoggerSink>>();
                await typedLogger.StartMeasurement("report export");
                await Task.Delay(30);
                await typedLogger.StopMeasurement();

                factory.DestroyAllPerformanceLoggers();

                StartupTime.StopMeasurement();
                timeLogger.WriteSnapshots("startup time", StartupTime.Snapshots);
            }
        }
    }
}
