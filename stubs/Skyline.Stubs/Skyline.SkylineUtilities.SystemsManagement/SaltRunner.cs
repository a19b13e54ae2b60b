// Stand-in for the salt runner client of the Skyline utilities (NationalInstruments.Skyline.SkylineUtilities.SystemsManagement).
using System;
using NationalInstruments.Skyline.MessageBus;
using NationalInstruments.Skyline.MessageBus.Interfaces;
using NationalInstruments.SystemsManagement.SystemsManagementMessages;

namespace NationalInstruments.Skyline.SkylineUtilities.SystemsManagement
{
    /// <summary>
    /// Runs salt runner functions by sending a <see cref="SystemsManagementSaltRunnerRequest"/> to
    /// the systems management service and waiting for its
    /// <see cref="SystemsManagementSaltRunnerResponse"/>.
    /// </summary>
    public class SaltRunner : ISaltRunner
    {
        /// <summary>
        /// The status code of a call the service did not answer in time.
        /// </summary>
        public const int NoAnswerStatusCode = -1;

        /// <summary>
        /// The status code of a call the service answered with an error.
        /// </summary>
        public const int ErrorAnswerStatusCode = -2;

        private readonly IAmqpServiceCommunicator _communicator;
        private readonly ITraceLogger _traceLogger;
        private readonly int _timeout;
        private readonly TracePoint _tracePoint;

        /// <summary>
        /// Creates a salt runner.
        /// </summary>
        /// <param name="communicator">Sends the requests on the message bus.</param>
        /// <param name="traceLogger">Logs the calls and their failures.</param>
        /// <param name="timeout">How long, in milliseconds, to wait for each answer.</param>
        public SaltRunner(IAmqpServiceCommunicator communicator, ITraceLogger traceLogger, int timeout)
        {
            if (timeout <= 0)
            {
                throw new ArgumentOutOfRangeException(nameof(timeout), "The timeout must be positive.");
            }

            _communicator = communicator ?? throw new ArgumentNullException(nameof(communicator));
            _traceLogger = traceLogger;
            _timeout = timeout;
            _tracePoint = traceLogger?.MakeTracePoint("SaltRunner");
        }

        /// <inheritdoc />
        public SaltRunnerResponse Run(SaltRunnerRequest request)
        {
            if (request == null)
            {
                throw new ArgumentNullException(nameof(request));
            }

            if (string.IsNullOrEmpty(request.Function))
            {
                throw new ArgumentException("A salt runner request needs a function.", nameof(request));
            }

            _traceLogger?.Log(_tracePoint, $"Running salt runner function {request.Function}.");
            var message = new SystemsManagementSaltRunnerRequest(request.Function, request.Arguments);
            var answer = _communicator.PublishSynchronousMessage(message, _timeout);
            if (answer == null)
            {
                _traceLogger?.Error($"The systems management service did not answer salt runner function {request.Function} within {_timeout} ms.");
                return new SaltRunnerResponse { StatusCode = NoAnswerStatusCode };
            }

            if (answer.HasError)
            {
                _traceLogger?.Error($"The systems management service failed salt runner function {request.Function}: {answer.Error}.");
                return new SaltRunnerResponse { StatusCode = ErrorAnswerStatusCode };
            }

            var response = answer.ToSystemsManagementSaltRunnerResponse();
            if (response.StatusCode != 0)
            {
                _traceLogger?.Error($"The systems management service could not run salt runner function {request.Function}: status {response.StatusCode}.");
            }

            return new SaltRunnerResponse { StatusCode = response.StatusCode, Result = response.Result };
        }
    }
}
