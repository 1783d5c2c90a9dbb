/*
 * Tests the rules that measurements follow: Time values are milliseconds since each start, Count
 * values start at one, interval timers add automatic snapshots, and StartupTime is process-wide.
 * They also check how calls made in the wrong state are handled: strategies used directly throw,
 * while loggers from the factory ignore such calls. Timing checks allow about 5 ms of slack below
 * each delay.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Component.Benchmark.Enums;
using Component.Benchmark.Exceptions;
using Component.Benchmark.Interfaces;
using Component.Benchmark.Strategies;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Component.Benchmark.Tests
{
    public class MeasurementTests
    {
        /// <summary>
        /// Every logger-based test here uses CustomDimensionLoggerSink, so only the measurement
        /// type changes and nothing is printed.
        /// </summary>
        private static IPerformanceLogger CreateLogger(ServiceProvider provider, MeasurementType measurementType)
        {
            return provider.GetRequiredService<IPerformanceLoggerFactory>().CreatePerformanceLogger(measurementType, SinkType.CustomDimensionLoggerSink);
        }

        [Fact]
        public async Task Time_GivesMillisecondsSinceStart()
        {
            using (var provider = TestApplication.BuildProvider())
            {
                var logger = CreateLogger(provider, MeasurementType.Time);

                await logger.StartMeasurement("timeline");
                await Task.Delay(30);
                await logger.CreateSnapshot("db-query");
                await Task.Delay(30);
                await logger.CreateSnapshot("render");
                await logger.StopMeasurement();

                Assert.Equal(new[] { "Start", "db-query", "render", "Stop" }, logger.Snapshots.Select(x => x.SnapshotName));
                Assert.All(logger.Snapshots, x => Assert.Equal(MeasurementType.Time, x.MeasuredType));
                var values = logger.Snapshots.Select(x => x.MeasuredValue).ToList();
                // Start reads 0. Each 30 ms delay must add at least 25 ms, and values never
                // decrease up to Stop.
                Assert.Equal(0, values[0]);
                Assert.InRange(values[1], 25, values[2]);
                Assert.InRange(values[2], values[1] + 25, values[3]);
            }
        }

        [Fact]
        public async Task Time_CountsFromZeroOnEveryStart()
        {
            using (var provider = TestApplication.BuildProvider())
            {
                var logger = CreateLogger(provider, MeasurementType.Time);

                await logger.StartMeasurement("first run");
                await Task.Delay(60);
                await logger.StopMeasurement();
                var firstTotal = logger.Snapshots.Last().MeasuredValue;

                await logger.StartMeasurement("second run");
                await logger.CreateSnapshot("db-query");

                // After a 60 ms first run, the second run's first snapshot falls below that total,
                // so the clock restarted at the second Start.
                Assert.True(logger.Snapshots.Last().MeasuredValue < firstTotal);
            }
        }

        [Fact]
        public async Task Count_StartsAtOneAndStopRepeatsLastCount()
        {
            using (var provider = TestApplication.BuildProvider())
            {
                var logger = CreateLogger(provider, MeasurementType.Count);

                await logger.StartMeasurement("counter");
                await logger.CreateSnapshot("first");
                await logger.CreateSnapshot("second");
                await logger.StopMeasurement();

                // Start counts 1 and each snapshot adds one. Stop repeats the last count without
                // adding, which gives 1, 2, 3, 3.
                Assert.Equal(new double[] { 1, 2, 3, 3 }, logger.Snapshots.Select(x => x.MeasuredValue));
                Assert.All(logger.Snapshots, x => Assert.Equal(MeasurementType.Count, x.MeasuredType));

                await logger.StartMeasurement("counter");
                // A new start clears the earlier snapshots and counts from one again.
                Assert.Equal(1, logger.Snapshots.Single().MeasuredValue);
            }
        }

        [Fact]
        public async Task Interval_AddsAutomaticSnapshotsUntilStop()
        {
            using (var provider = TestApplication.BuildProvider())
            {
                var logger = CreateLogger(provider, MeasurementType.Time);

                await logger.StartMeasurement("polling", 20);
                // With a 20 ms interval, this waits until Start plus at least two automatic
                // snapshots exist.
                await TestApplication.WaitUntil(() => logger.Snapshots.Count >= 3);
                await logger.StopMeasurement();
                var count = logger.Snapshots.Count;
                await Task.Delay(100);

                // The 100 ms wait spans five intervals, so the unchanged count shows that Stop
                // also stopped the timer.
                Assert.Equal(count, logger.Snapshots.Count);
                Assert.Equal("Stop", logger.Snapshots.Last().SnapshotName);
                var automatic = logger.Snapshots.Skip(1).Take(count - 2).Select(x => x.SnapshotName);
                // Every snapshot between Start and Stop is automatic and is named Automatic_
                // followed by a zero-based index, in order.
                Assert.Equal(Enumerable.Range(0, count - 2).Select(i => $"Automatic_{i}"), automatic);

                // Starting without an interval adds no automatic snapshots, even after 100 ms.
                await logger.StartMeasurement("no interval");
                await Task.Delay(100);
                await logger.StopMeasurement();
                Assert.Equal(new[] { "Start", "Stop" }, logger.Snapshots.Select(x => x.SnapshotName));
            }
        }

        [Fact]
        public async Task Interval_WorksOnEveryStartOfALogger()
        {
            using (var provider = TestApplication.BuildProvider())
            {
                var logger = CreateLogger(provider, MeasurementType.Count);

                for (var run = 0; run < 2; run++)
                {
                    await logger.StartMeasurement("polling", 20);
                    await TestApplication.WaitUntil(() => logger.Snapshots.Count >= 2);
                    await logger.StopMeasurement();
                    var count = logger.Snapshots.Count;
                    await Task.Delay(100);

                    Assert.Equal(count, logger.Snapshots.Count);
                    // On each run the timer starts again after the earlier stop, and naming
                    // restarts at Automatic_0.
                    Assert.Equal("Automatic_0", logger.Snapshots[1].SnapshotName);
                    Assert.Equal("Stop", logger.Snapshots.Last().SnapshotName);
                }
            }
        }

        [Fact]
        public void StartupTime_MeasuresFromEachStart()
        {
            // StartupTime is static and shared with other tests. It is stopped first, and only the
            // snapshots added after the current count are checked.
            StartupTime.StopMeasurement();
            var before = StartupTime.Snapshots.Count;

            // A snapshot taken before start is dropped, and a start made while already running is
            // ignored, so neither one appears in the list below.
            StartupTime.CreateSnapshot("dropped");
            StartupTime.StartMeasurement();
            StartupTime.StartMeasurement("ignored");
            System.Threading.Thread.Sleep(30);
            StartupTime.CreateSnapshot("configured");
            StartupTime.StopMeasurement();
            // The argument to StartMeasurement names the start snapshot, which is "Start" by
            // default.
            StartupTime.StartMeasurement("again");
            StartupTime.StopMeasurement();

            var snapshots = StartupTime.Snapshots.Skip(before).ToList();
            Assert.Equal(new[] { "Start", "configured", "Stop", "again", "Stop" }, snapshots.Select(x => x.SnapshotName));
            Assert.All(snapshots, x => Assert.Equal(MeasurementType.Time, x.MeasuredType));
            Assert.InRange(snapshots[1].MeasuredValue, 25, snapshots[2].MeasuredValue);
            // The second run counts from zero again, so its start value is below the first run's
            // snapshot taken after 30 ms.
            Assert.True(snapshots[3].MeasuredValue < snapshots[1].MeasuredValue);
        }

        [Theory]
        [InlineData(typeof(TimelineMeasurementStrategy))]
        [InlineData(typeof(CounterMeasurementStrategy))]
        public async Task Strategy_MisuseThrows(Type strategyType)
        {
            // The strategy is created without the container, so its own state checks throw instead
            // of being absorbed by a logger.
            var strategy = (IMeasurementStrategy) Activator.CreateInstance(strategyType);

            await Assert.ThrowsAsync<MeasurementNotStartedException>(() => strategy.CreateSnapshot("early"));
            await Assert.ThrowsAsync<MeasurementNotStartedException>(() => strategy.Stop("early"));
            await strategy.Start("Start");
            await Assert.ThrowsAsync<MeasurementAlreadyStartedException>(() => strategy.Start("again"));
        }

        [Fact]
        public async Task Logger_IgnoresCallsOutOfState()
        {
            using (var provider = TestApplication.BuildProvider())
            {
                var logger = CreateLogger(provider, MeasurementType.Count);

                await logger.CreateSnapshot("early");
                await logger.StopMeasurement();
                // A snapshot or stop before any start is ignored and records nothing.
                Assert.Empty(logger.Snapshots);

                await logger.StartMeasurement("first");
                await logger.StartMeasurement("second");
                await logger.StopMeasurement();
                Assert.Equal(new[] { "Start", "Stop" }, logger.Snapshots.Select(x => x.SnapshotName));
                // The second start is ignored, so both written entries keep the context "first".
                Assert.Equal(new[] { "[PERFORMANCE] first", "[PERFORMANCE] first" }, provider.GetFakeLogCollector().GetSnapshot().Select(x => x.Message));
            }
        }

        [Fact]
        public async Task FireAndForgetSafeAsync_PrintsFaultMessage()
        {
            var output = await TestApplication.CaptureConsole(async console =>
            {
                var completion = new TaskCompletionSource<bool>();

                // The fault is reported only once the task fails, so until then the console stays
                // empty.
                completion.Task.FireAndForgetSafeAsync();
                Assert.Equal(string.Empty, console.ToString());

                completion.SetException(new InvalidOperationException("query failed"));
                await TestApplication.WaitUntil(() => console.ToString().Length > 0);
            });

            // Only the exception's message and a newline are printed.
            Assert.Equal("query failed" + Environment.NewLine, output.ToString());
        }
    }
}
