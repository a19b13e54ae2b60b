// Stand-in for the message bus library's error code registry (NationalInstruments.Skyline.MessageBus).
using System.Collections.Generic;

namespace NationalInstruments.Skyline.MessageBus
{
    /// <summary>
    /// A named error with a category, a message format and a numeric code, registered once.
    /// </summary>
    public class ErrorCode
    {
        private static readonly Dictionary<string, ErrorCode> Registered = new Dictionary<string, ErrorCode>();
        private static int _nextUnnumberedCode = -1;

        public ErrorCode(string category, string name, string message, int code)
        {
            Category = category;
            Name = name;
            Message = message;
            Code = code;
        }

        public string Category { get; }

        public string Name { get; }

        public string Message { get; }

        public int Code { get; }

        /// <summary>
        /// Registers a code; a code registered without a number gets the next free negative one.
        /// </summary>
        public static ErrorCode Register(string category, string name, string message, int? code = null)
        {
            lock (Registered)
            {
                var errorCode = new ErrorCode(category, name, message, code ?? _nextUnnumberedCode--);
                Registered[category + "." + name] = errorCode;
                return errorCode;
            }
        }

        public override string ToString()
        {
            return $"{Category}.{Name} ({Code}): {Message}";
        }
    }
}
