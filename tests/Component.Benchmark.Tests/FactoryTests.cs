/*
 * Tests that drive IPerformanceLoggerFactory and typed loggers through a provider from
 * TestApplication.BuildProvider, and read either the console or the fake log collector to see what
 * the sinks write. They cover creating a logger for each measurement type and sink, the named pool
 * (lookup, replacement on a reused name, destroy and destroy-all), one typed logger per closed
 * generic type, and WriteSnapshots. Each test builds and disposes its own provider, and the exact
 * record counts expect a fresh collector each time.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Component.Benchmark.Enums;
using Component.Benchmark.Interfaces;
using Component.Benchmark.Sinks;
using Component.Benchmark.Strategies;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Xunit;

namespace Component.Benchmark.Tests
{
    public class FactoryTests
    {
        /// <summary>
        /// These two cases cover both strategies and both sinks: Time with the console sink and
        /// Count with the custom-dimension sink. Start and Stop alone give two snapshots, and each
        /// one is tagged with the requested measurement type.
        /// </summary>
        [Theory]
        [InlineData(MeasurementType.Time, SinkType.StaticLoggerSink)]
        [InlineData(MeasurementType.Count, SinkType.CustomDimensionLoggerSink)]
        public async Task CreatePerformanceLogger_GivesWorkingLoggerForStrategyAndSink(MeasurementType measurementType, SinkType sinkType)
        {
            using (var provider = TestApplication.BuildProvider())
            {
                var logger = provider.GetRequiredService<IPerformanceLoggerFactory>().CreatePerformanceLogger(measurementType, sinkType);

                await logger.StartMeasurement("context");
                await logger.StopMeasurement();

                Assert.Equal(new[] { "Start", "Stop" }, logger.Snapshots.Select(x => x.SnapshotName));
                Assert.All(logger.Snapshots, x => Assert.Equal(measurementType, x.MeasuredType));
            }
        }

        [Fact]
        public void CreatePerformanceLogger_WithoutStrategy_ThrowsAndCreatesNothing()
        {
            using (var provider = TestApplication.BuildProvider())
            {
                var factory = provider.GetRequiredService<IPerformanceLoggerFactory>();

                // None of these types has a strategy. Creation throws NotImplementedException, and
                // the TryGet check that follows shows that a failed creation leaves nothing under
                // the name.
                foreach (var measurementType in new[] { MeasurementType.CpuUsage, MeasurementType.MemoryUsage, MeasurementType.BatteryUsage, MeasurementType.NetworkUsage })
                {
                    Assert.Throws<NotImplementedException>(() => factory.CreatePerformanceLogger(measurementType, SinkType.StaticLoggerSink, "unsupported"));
                    Assert.False(factory.TryGetPerformanceLogger("unsupported", out _));
                }
            }
        }

        [Fact]
        public async Task ConsoleSink_PrintsOneLinePerSnapshotWithItsValues()
        {
            using (var provider = TestApplication.BuildProvider())
            {
                var logger = provider.GetRequiredService<IPerformanceLoggerFactory>().CreatePerformanceLogger(MeasurementType.Time, SinkType.StaticLoggerSink);

                // The console is captured around the run so that its lines can be counted and
                // matched to snapshots afterwards.
                var output = await TestApplication.CaptureConsole(async console =>
                {
                    await logger.StartMeasurement("checkout page");
                    await logger.CreateSnapshot("db-query");
                    await logger.CreateSnapshot("render");
                    // Nothing is printed before StopMeasurement, so the console sink writes all of
                    // its lines at Stop, not as each snapshot is taken.
                    Assert.Equal(string.Empty, console.ToString());
                    await logger.StopMeasurement();
                });

                var lines = output.ToString().Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries);
                // Start, db-query, render and Stop give four snapshots, so the sink prints four
                // lines, one per snapshot.
                Assert.Equal(4, lines.Length);
                for (var i = 0; i < lines.Length; i++)
                {
                    Assert.StartsWith("[Snapshot] ", lines[i]);
                    Assert.EndsWith(" PerformanceLoggerName :: [PERFORMANCE] checkout page", lines[i]);
                    // Each line must hold every value of the snapshot at the same index, which
                    // ties line order to snapshot order.
                    Assert.All(logger.Snapshots[i].ToDictionary().Values, value => Assert.Contains(value, lines[i]));
                }
            }
        }

        [Fact]
        public async Task CustomDimensionSink_LogsOneEntryPerSnapshotUnderFactoryCategory()
        {
            using (var provider = TestApplication.BuildProvider())
            {
                var logger = provider.GetRequiredService<IPerformanceLoggerFactory>().CreatePerformanceLogger(MeasurementType.Count, SinkType.CustomDimensionLoggerSink);

                await logger.StartMeasurement("checkout");
                await logger.CreateSnapshot("db-query");
                await logger.StopMeasurement();

                var records = provider.GetFakeLogCollector().GetSnapshot();
                // Start, db-query and Stop give three records, one entry per snapshot.
                Assert.Equal(3, records.Count);
                for (var i = 0; i < records.Count; i++)
                {
                    Assert.Equal(LogLevel.Information, records[i].Level);
                    // Loggers made by the factory log under the factory's full type name, not
                    // under the caller's type.
                    Assert.Equal("Component.Benchmark.PerformanceLoggerFactory", records[i].Category);
                    Assert.Equal("[PERFORMANCE] checkout", records[i].Message);
                    // The entry's structured state holds exactly the snapshot's key/value pairs,
                    // which LogWithCustomDimensions turns into state.
                    Assert.Equal(logger.Snapshots[i].ToDictionary(), records[i].StructuredState.ToDictionary(x => x.Key, x => x.Value));
                }
            }
        }

        [Fact]
        public async Task Pool_FindsNamedLoggersAndReplacesUsedName()
        {
            using (var provider = TestApplication.BuildProvider())
            {
                var factory = provider.GetRequiredService<IPerformanceLoggerFactory>();
                var first = factory.CreatePerformanceLogger(MeasurementType.Count, SinkType.CustomDimensionLoggerSink, "orders");
                // A logger created with an empty name cannot be found again, as the lookup by
                // empty string below shows.
                factory.CreatePerformanceLogger(MeasurementType.Count, SinkType.CustomDimensionLoggerSink, "");

                Assert.True(factory.TryGetPerformanceLogger("orders", out var found));
                Assert.Same(first, found);
                Assert.False(factory.TryGetPerformanceLogger("unknown", out _));
                Assert.False(factory.TryGetPerformanceLogger("", out _));

                await first.StartMeasurement("orders");
                // Reusing a name stops the logger already held under it. Its Snapshots end with
                // Stop, and its Start and Stop entries are written, which makes two records. Only
                // then does the new logger take the name.
                var second = factory.CreatePerformanceLogger(MeasurementType.Count, SinkType.CustomDimensionLoggerSink, "orders");

                Assert.Equal("Stop", first.Snapshots.Last().SnapshotName);
                Assert.Equal(2, provider.GetFakeLogCollector().Count);
                Assert.True(factory.TryGetPerformanceLogger("orders", out found));
                Assert.Same(second, found);
            }
        }

        [Fact]
        public async Task Pool_DestroyStopsWritesAndRemoves()
        {
            using (var provider = TestApplication.BuildProvider())
            {
                var factory = provider.GetRequiredService<IPerformanceLoggerFactory>();
                var loggers = new List<IPerformanceLogger>();
                foreach (var name in new[] { "a", "b", "c" })
                {
                    var logger = factory.CreatePerformanceLogger(MeasurementType.Count, SinkType.CustomDimensionLoggerSink, name);
                    await logger.StartMeasurement(name);
                    loggers.Add(logger);
                }

                // Destroying an unknown name has no visible effect. Destroying "a" stops it and
                // writes its Start and Stop entries, while "b" and "c" keep running and stay in
                // the pool.
                factory.DestroyPerformanceLogger("unknown");
                factory.DestroyPerformanceLogger("a");

                Assert.False(factory.TryGetPerformanceLogger("a", out _));
                Assert.True(factory.TryGetPerformanceLogger("b", out _));
                Assert.Equal(new[] { "[PERFORMANCE] a", "[PERFORMANCE] a" }, provider.GetFakeLogCollector().GetSnapshot().Select(x => x.Message));

                // Destroy-all stops, writes and removes the remaining loggers. Two entries for
                // each of the three loggers gives six records in all.
                factory.DestroyAllPerformanceLoggers();

                Assert.False(factory.TryGetPerformanceLogger("b", out _));
                Assert.False(factory.TryGetPerformanceLogger("c", out _));
                Assert.All(loggers, x => Assert.Equal("Stop", x.Snapshots.Last().SnapshotName));
                Assert.Equal(6, provider.GetFakeLogCollector().Count);
            }
        }

        [Fact]
        public async Task TypedLogger_IsOneInstancePerClosedTypeAndLogsUnderCategory()
        {
            using (var provider = TestApplication.BuildProvider())
            {
                var logger = provider.GetRequiredService<IPerformanceLogger<FactoryTests, TimelineMeasurementStrategy, CustomDimensionLoggerSink>>();
                var counter = provider.GetRequiredService<IPerformanceLogger<FactoryTests, CounterMeasurementStrategy, StaticLoggerSink>>();

                // Resolving the same closed type twice gives the same instance. A different
                // strategy and sink make a different closed type, and so a different instance.
                Assert.Same(logger, provider.GetRequiredService<IPerformanceLogger<FactoryTests, TimelineMeasurementStrategy, CustomDimensionLoggerSink>>());
                Assert.NotSame(logger, counter);

                await logger.StartMeasurement("typed");
                await logger.StopMeasurement();
                await counter.StartMeasurement("typed");
                await counter.StopMeasurement();

                var records = provider.GetFakeLogCollector().GetSnapshot();
                // Only the custom-dimension logger's Start and Stop reach the fake collector; the
                // StaticLoggerSink logger adds no records. Both records carry the category type's
                // full name.
                Assert.Equal(2, records.Count);
                Assert.All(records, x => Assert.Equal(typeof(FactoryTests).FullName, x.Category));
                // CounterMeasurementStrategy tags its snapshots as Count.
                Assert.Equal(MeasurementType.Count, counter.Snapshots[0].MeasuredType);
            }
        }

        [Fact]
        public void WriteSnapshots_SendsGivenListWithInvariantNumbers()
        {
            var culture = CultureInfo.CurrentCulture;
            // Under de-DE a double would format as "12,5", so the "12.5" asserted below shows the
            // sink formats with the invariant culture. The finally block restores the culture for
            // the tests that follow.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                using (var provider = TestApplication.BuildProvider())
                {
                    var logger = provider.GetRequiredService<IPerformanceLoggerFactory>().CreatePerformanceLogger(MeasurementType.Time, SinkType.CustomDimensionLoggerSink);
                    var snapshot = new Snapshot { SnapshotName = "given", MeasuredValue = 12.5, TimeOfOccurrence = new DateTime(2026, 1, 2, 3, 4, 5) };

                    // WriteSnapshots sends the given list straight to the sink under the given
                    // context, without any measurement, so the logger's own Snapshots stay empty.
                    logger.WriteSnapshots("imported", new List<Snapshot> { snapshot });

                    var record = Assert.Single(provider.GetFakeLogCollector().GetSnapshot());
                    Assert.Equal("[PERFORMANCE] imported", record.Message);
                    Assert.Equal("given", record.GetStructuredStateValue("SnapshotName"));
                    Assert.Equal("12.5", record.GetStructuredStateValue("MeasuredValue"));
                    // The time comes out in invariant month/day/year form with a 24-hour clock.
                    Assert.Equal("01/02/2026 03:04:05", record.GetStructuredStateValue("TimeOfOccurrence"));
                    Assert.Empty(logger.Snapshots);
                }
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }
    }
}
