using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Xunit;

// Startup, StartupTime and Console.Out are process-wide, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Component.Benchmark.Tests
{
    /// <summary>
    /// Wires the library as an application does, with a fake log provider to read the entries.
    /// </summary>
    internal static class TestApplication
    {
        public static ServiceProvider BuildProvider()
        {
            var services = new ServiceCollection();
            services.AddLogging(builder => builder.AddFakeLogging());
            Startup.ConfigureServices(services);
            var provider = services.BuildServiceProvider();
            Startup.Configure(provider);
            return provider;
        }

        /// <summary>
        /// Polls until the condition holds, failing after a generous limit.
        /// </summary>
        public static async Task WaitUntil(Func<bool> condition)
        {
            var stopwatch = Stopwatch.StartNew();
            while (!condition())
            {
                Assert.True(stopwatch.Elapsed < TimeSpan.FromSeconds(10), "condition not reached in 10 s");
                await Task.Delay(10);
            }
        }

        /// <summary>
        /// Runs the action with the console captured and gives back what it printed.
        /// </summary>
        public static async Task<StringWriter> CaptureConsole(Func<StringWriter, Task> action)
        {
            var original = Console.Out;
            var output = new StringWriter();
            Console.SetOut(TextWriter.Synchronized(output));
            try
            {
                await action(output);
            }
            finally
            {
                Console.SetOut(original);
            }

            return output;
        }
    }
}
