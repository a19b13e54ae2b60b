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

        public ErrorCode(string category, string name, string message, int? numericCode)
        {
            Category = category;
            Name = name;
            Message = message;
            NumericCode = numericCode;
        }

        public string Category { get; }

        public string Name { get; }

        public string Message { get; }

        /// <summary>
        /// The numeric code; null for a code registered without one.
        /// </summary>
        public int? NumericCode { get; }

        /// <summary>
        /// Registers a code under its category and name.
        /// </summary>
        public static ErrorCode Register(string category, string name, string message, int? numericCode = null)
        {
            lock (Registered)
            {
                var errorCode = new ErrorCode(category, name, message, numericCode);
                Registered[category + "." + name] = errorCode;
                return errorCode;
            }
        }

        /// <summary>
        /// The name errors of this code travel under: the category and the name.
        /// </summary>
        public override string ToString()
        {
            return $"{Category}.{Name}";
        }
    }
}
