/*
 * Runs actions on background tasks and tracks the ones still running, so that disposal can cancel
 * the pending ones and wait for the rest. One lock on the task list guards adding, removing and
 * the shutdown wait.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace NationalInstruments.Skyline.AssetPerformanceManagement
{
    internal class BackgroundRequestDispatcher : IDisposable
    {
        private readonly CancellationTokenSource _cancellationTokenSource = new CancellationTokenSource();
        private readonly List<Task> _workerTasks = new List<Task>();
        private bool _shuttingDown;
        private bool _disposed;

        /// <summary>
        /// The task is tracked, and its removal continuation attached, before it starts, so it
        /// cannot end untracked. The continuation takes it out of the list however it ends.
        /// </summary>
        public void DoWork(Action action)
        {
            var workItem = new Task(action, _cancellationTokenSource.Token);
            AddWorkItem(workItem);

            workItem.ContinueWith(t => RemoveWorkItem(workItem));

            workItem.Start();
        }

        private void AddWorkItem(Task workItem)
        {
            lock (_workerTasks)
            {
                // Once shutdown has begun, new tasks are not tracked, so Dispose does not wait for
                // them.
                if (!_shuttingDown)
                {
                    _workerTasks.Add(workItem);
                }
            }
        }

        private void RemoveWorkItem(Task workItem)
        {
            lock (_workerTasks)
            {
                _workerTasks.Remove(workItem);
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (_disposed)
            {
                return;
            }

            if (disposing)
            {
                ShutdownWorkItems();
                _cancellationTokenSource.Dispose();
            }

            _disposed = true;
        }

        /// <summary>
        /// Cancelling first stops tasks that have not begun running. Actions already running never
        /// see the token, so WaitAll blocks until they finish. Continuations waiting on the lock to
        /// remove their task go on after this wait.
        /// </summary>
        private void ShutdownWorkItems()
        {
            _cancellationTokenSource.Cancel();
            lock (_workerTasks)
            {
                _shuttingDown = true;
                // A cancelled or failed task makes WaitAll throw an AggregateException once all
                // have ended; it is the tasks' own outcome, so Dispose goes on.
                try
                {
                    Task.WaitAll(_workerTasks.ToArray());
                }
                catch (AggregateException)
                {
                }
            }
        }
    }
}
