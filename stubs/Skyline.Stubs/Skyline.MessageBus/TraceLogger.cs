// Stand-in for the message bus library's trace logger (NationalInstruments.Skyline.MessageBus).
using System;
using System.Globalization;
using NationalInstruments.Skyline.MessageBus.Interfaces;

namespace NationalInstruments.Skyline.MessageBus
{
    /// <summary>
    /// Writes a service's trace lines to standard output and its error lines to standard error,
    /// each with the time (UTC), the service name and, for trace lines, the trace point.
    /// </summary>
    public class TraceLogger : ITraceLogger
    {
        private static readonly object ConsoleLock = new object();
        private readonly string _serviceName;

        /// <summary>
        /// Creates a logger whose lines name the given service.
        /// </summary>
        public TraceLogger(string serviceName)
        {
            _serviceName = serviceName ?? string.Empty;
        }

        /// <summary>
        /// Makes a trace point of the given name.
        /// </summary>
        public TracePoint MakeTracePoint(string name)
        {
            return new TracePoint(name);
        }

        /// <summary>
        /// Writes a trace line for the given trace point to standard output.
        /// </summary>
        public void Log(TracePoint tracePoint, string message)
        {
            Write(Console.Out, tracePoint?.Name ?? "Trace", message);
        }

        /// <summary>
        /// Writes an error line to standard error.
        /// </summary>
        public void Error(string message)
        {
            Write(Console.Error, "ERROR", message);
        }

        private void Write(System.IO.TextWriter writer, string kind, string message)
        {
            var time = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
            lock (ConsoleLock)
            {
                writer.WriteLine($"{time} [{_serviceName}] {kind}: {message}");
                writer.Flush();
            }
        }
    }
}
