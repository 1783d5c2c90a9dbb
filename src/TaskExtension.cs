/*
 * Lets a task run without being awaited, catching any exception it throws and writing the message
 * to the console.
 */
using System;
using System.Threading.Tasks;

namespace Component.Benchmark
{
    public static class TaskExtension
    {
        /// <summary>
        /// An async void method returns to its caller at the first incomplete await, so callers
        /// never wait for the task.
        /// </summary>
        public static async void FireAndForgetSafeAsync(this Task task) {

            try
            {
                await task;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }
    }
}
