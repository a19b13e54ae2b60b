// Stand-in for the message bus library's trace point (NationalInstruments.Skyline.MessageBus).
namespace NationalInstruments.Skyline.MessageBus
{
    /// <summary>
    /// A named place in the code whose lines a trace logger writes.
    /// </summary>
    public class TracePoint
    {
        public TracePoint(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }
}
