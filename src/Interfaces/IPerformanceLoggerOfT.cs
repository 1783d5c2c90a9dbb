namespace Component.Benchmark.Interfaces
{
    /// <summary>
    /// A performance logger that can be injected per closed type: its custom-dimension entries are
    /// logged under TCategory, it measures with TStrategy and writes to TSinkType.
    /// </summary>
    public interface IPerformanceLogger<TCategory, TStrategy, TSinkType> : IPerformanceLogger
    {
    }
}
