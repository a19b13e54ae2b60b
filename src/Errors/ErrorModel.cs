/*
 * Builds an error record whose Message is formatted once, at construction, from the error code's
 * message template and the given arguments, and which can collect nested errors added afterwards.
 * The short constructor passes no resource and an empty argument list, so its code's template must
 * need no placeholders.
 */
using NationalInstruments.Skyline.MessageBus;
using System.Collections.Generic;
using System.Linq;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Errors
{
    internal class ErrorModel
    {
        private readonly List<ErrorModel> _innerErrors;
        private readonly List<string> _args;

        public ErrorModel(ErrorCode errorCode, string resourceId, string resourceType,
            List<string> args)
        {
            _args = args;
            _innerErrors = new List<ErrorModel>();
            ErrorCode = errorCode;
            // string.Format fills {0}, {1} and so on in order from the arguments; a template with
            // more placeholders than arguments throws FormatException, e.g. "{0} missing"
            // formatted with no arguments.
            Message = GetFormattedErrorMessageFromErrorCodeAndArguments(ErrorCode, _args);
            ResourceId = resourceId;
            ResourceType = resourceType;
        }

        public ErrorModel(ErrorCode errorCode) : this(errorCode, null, null, new List<string>())
        {
        }

        public IEnumerable<ErrorModel> InnerErrors
        {
            get
            {
                return _innerErrors;
            }
        }

        public ErrorCode ErrorCode { get; }

        public string ResourceId { get; }

        public string ResourceType { get; }

        public IEnumerable<string> Args
        {
            get
            {
                return _args;
            }
        }

        public string Message { get; }

        public void AddInnerError(ErrorModel error)
        {
            _innerErrors.Add(error);
        }

        private string GetFormattedErrorMessageFromErrorCodeAndArguments(ErrorCode errorCode, IEnumerable<string> args)
        {
            var toFormat = errorCode.Message;
            var arguments = args.ToArray();
            return string.Format(toFormat, arguments);
        }
    }
}
