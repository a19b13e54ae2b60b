/*
 * Rethrows a faulted task's innermost exception with its original stack trace, instead of the
 * AggregateException wrapper.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Core
{
    public static class AsyncHelpers
    {
        public static void UnwrapAndThrowException(AggregateException exceptionToUnwrap)
        {
            ExceptionDispatchInfo.Capture(exceptionToUnwrap.GetBaseException()).Throw();
        }

        /// <summary>
        /// Checks the state only at call time; an unfinished task returns without waiting.
        /// </summary>
        public static void IgnoreAwait(this Task task)
        {
            if (task.IsFaulted)
            {
                UnwrapAndThrowException(task.Exception);
            }
        }
    }
}
