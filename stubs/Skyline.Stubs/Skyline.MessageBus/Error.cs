// Stand-in for the message bus library's error value (NationalInstruments.Skyline.MessageBus).
using System.Collections.Generic;
using System.Linq;

namespace NationalInstruments.Skyline.MessageBus
{
    /// <summary>
    /// An error as it travels in a message: the code's fields and the arguments of its message.
    /// </summary>
    public class Error
    {
        public Error()
        {
        }

        public Error(ErrorCode errorCode, params string[] args)
        {
            Name = errorCode.Category + "." + errorCode.Name;
            Code = errorCode.NumericCode ?? -1;
            Args = args?.ToList() ?? new List<string>();
            Message = Args.Count > 0 ? string.Format(errorCode.Message, Args.ToArray()) : errorCode.Message;
        }

        public string Name { get; set; }

        public int Code { get; set; }

        public string Message { get; set; }

        public List<string> Args { get; set; } = new List<string>();

        public override string ToString()
        {
            return $"{Name} ({Code}): {Message}";
        }
    }
}
