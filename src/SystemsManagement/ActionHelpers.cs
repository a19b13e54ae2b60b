/*
 * Runs an asynchronous action until one attempt completes without throwing, pausing for the
 * policy's sleep time after each failure, for at most the policy's maximum number of attempts.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.SystemsManagement
{
    internal static class ActionHelpers
    {
        public static async Task DoActionWithRetries(Func<Task> action, JobRetryPolicy retryPolicy)
        {
            int attempts = 0;
            // The do-while always makes one attempt, even when MaxRetryCount is zero; with
            // MaxRetryCount 3 and every call failing, all three attempts sleep and the method then
            // returns without rethrowing.
            do
            {
                attempts++;

                try
                {
                    await action.Invoke();
                }
                catch (Exception)
                {
                    Thread.Sleep(retryPolicy.SleepTime);
                    continue;
                }

                break;
            } while (attempts < retryPolicy.MaxRetryCount);

        }
    }
}
