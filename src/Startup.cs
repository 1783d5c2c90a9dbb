/*
 * Registers the benchmark services as singletons and keeps a static service provider, which the
 * generic factory path reads its ILogger from.
 */
using System;
using Component.Benchmark.Interfaces;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;

namespace Component.Benchmark
{
    public static class Startup
    {
        public static IServiceProvider ServiceProvider { get; set; }

        /// <summary>
        /// Must be called before any generic logger is created, because
        /// CreatePerformanceLogger&lt;TCategory, TStrategy, TSinkType&gt;() reads ServiceProvider.
        /// </summary>
        public static void Configure(IServiceProvider serviceProvider)
        {
            ServiceProvider = serviceProvider;
        }

        public static void ConfigureServices(IServiceCollection services)
        {
            services.AddSingleton<IPerformanceLoggerFactory, PerformanceLoggerFactory>();
            services.AddSingleton<IPerformanceLoggerPool, PerformanceLoggerPool>();
            // TryAdd keeps any earlier registration of the open generic logger instead of
            // replacing it.
            services.TryAdd(ServiceDescriptor.Singleton(typeof(IPerformanceLogger<,,>), typeof(PerformanceLoggerOfT<,,>)));
        }
    }
}
