/*
 * Queues one piece of work that signals it has started, blocks until released and then throws. The
 * test calls Dispose while that work is still blocked.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Tests.Http
{
    /// <summary>
    /// The dispatcher that runs the HTTP controller's requests, as the controller's Dispose ends it.
    /// </summary>
    public class BackgroundRequestDispatcherTests
    {
        [Fact]
        public void DisposeWaitsForARequestThatFailsAndEndsQuietly()
        {
            var started = new ManualResetEventSlim();
            var release = new ManualResetEventSlim();
            var dispatcher = new BackgroundRequestDispatcher();
            dispatcher.DoWork(() =>
            {
                started.Set();
                release.Wait();
                throw new InvalidOperationException("The request failed.");
            });
            // Waiting for started ensures Dispose meets running work and not queued work; the
            // release comes 200 ms later, so release is set only if Dispose waited, and the
            // exception must not escape Dispose.
            started.Wait();
            Task.Delay(200).ContinueWith(t => release.Set());

            dispatcher.Dispose();

            Assert.True(release.IsSet);
        }
    }
}
