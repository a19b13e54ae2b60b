// Stand-in for the message bus library's trace logger interface (NationalInstruments.Skyline.MessageBus.Interfaces).
namespace NationalInstruments.Skyline.MessageBus.Interfaces
{
    /// <summary>
    /// Writes a service's trace and error lines.
    /// </summary>
    public interface ITraceLogger
    {
        TracePoint MakeTracePoint(string name);

        void Log(TracePoint tracePoint, string message);

        void Error(string message);
    }
}
