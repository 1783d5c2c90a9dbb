/*
 * Produces one snapshot at start, any number on demand, and one at stop; the strategies throw on
 * calls made out of that order.
 */
using System.Threading.Tasks;

namespace Component.Benchmark.Interfaces
{
    public interface IMeasurementStrategy
    {
        Task<Snapshot> Start(string snapshotName);

        Task<Snapshot> CreateSnapshot(string snapshotName);

        Task<Snapshot> Stop(string snapshotName);
    }
}
