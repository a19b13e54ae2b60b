/*
 * Turns local HTTP traffic into request/reply messages on the bus. The constructor starts an
 * HttpListener on the loopback address and a background loop that accepts connections. Each
 * request is then served on its own task. A request with a known method is read into an
 * HttpRequest message carrying the fixed user and privileges, published synchronously, and the
 * reply is copied onto the HTTP response. An unknown method gives 405, no reply within the timeout
 * gives 504, and an exception gives 500. Dispose closes the listener, which ends the accept loop.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using NationalInstruments.Skyline.MessageBus;
using NationalInstruments.Skyline.SkylineMessageLibrary.HttpMessages;
using HttpMethod = NationalInstruments.Skyline.SkylineMessageLibrary.HttpMessages.HttpMethod;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Host
{
    /// <summary>
    /// Does the web server's part: serves HTTP on 127.0.0.1, turns each request into an HttpRequest
    /// message on the bus and writes back the HttpResponse. It stands in for the web server's
    /// sign-in by giving every request the same user and privileges.
    /// </summary>
    public sealed class WebServer : IDisposable
    {
        /// <summary>
        /// Header property names under which the fixed user name and id travel with each message.
        /// </summary>
        private const string UserNamePropertyName = "ws_user";
        private const string UserIdPropertyName = "ws_userId";

        /// <summary>
        /// Case-insensitive, so "get" also maps; any method not listed, such as HEAD or OPTIONS, is
        /// answered with 405.
        /// </summary>
        private static readonly Dictionary<string, HttpMethod> Methods = new Dictionary<string, HttpMethod>(StringComparer.OrdinalIgnoreCase)
        {
            { "GET", HttpMethod.HttpGet },
            { "POST", HttpMethod.HttpPost },
            { "PUT", HttpMethod.HttpPut },
            { "PATCH", HttpMethod.HttpPatch },
            { "DELETE", HttpMethod.HttpDelete }
        };

        private readonly HttpListener _listener = new HttpListener();
        private readonly MessageService _messageService = new MessageService("WebServer");
        private readonly string _user;
        private readonly string _userId;
        private readonly List<string> _privileges;
        private readonly int _timeoutMilliseconds;

        /// <summary>
        /// Starts serving on http://127.0.0.1:port/.
        /// </summary>
        public WebServer(int port, string user, string userId, IEnumerable<string> privileges, int timeoutMilliseconds)
        {
            _user = user;
            _userId = userId;
            // Copied once here; each request later gets its own copy of this list.
            _privileges = privileges.ToList();
            _timeoutMilliseconds = timeoutMilliseconds;
            _listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            _listener.Start();
            // The accept loop runs in the background so the constructor returns as soon as the
            // listener is started.
            Task.Run(AcceptRequests);
        }

        private async Task AcceptRequests()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    // Once Dispose closes the listener, this await throws and IsListening is
                    // false.
                    context = await _listener.GetContextAsync();
                }
                catch (Exception) when (!_listener.IsListening)
                {
                    // The filter only swallows exceptions raised after the listener stopped; any
                    // other exception leaves the loop.
                    return;
                }

                // Not awaited, so a slow request never holds up accepting the next one.
                _ = Task.Run(() => Serve(context));
            }
        }

        private void Serve(HttpListenerContext context)
        {
            try
            {
                if (Methods.TryGetValue(context.Request.HttpMethod, out var method))
                {
                    Write(Forward(context.Request, method), context.Response);
                }
                else
                {
                    context.Response.StatusCode = (int)HttpStatusCode.MethodNotAllowed;
                }
            }
            catch (Exception e)
            {
                // The exception is logged and the client still gets a 500 rather than a dropped
                // connection.
                Console.Error.WriteLine($"Request {context.Request.HttpMethod} {context.Request.Url} failed: {e.Message}");
                context.Response.StatusCode = (int)HttpStatusCode.InternalServerError;
            }
            finally
            {
                // In finally so the response is sent and the connection released on every path,
                // including 405 and 500.
                context.Response.Close();
            }
        }

        private HttpResponse Forward(HttpListenerRequest request, HttpMethod method)
        {
            // Query keeps its leading "?", for example "?take=10", and is empty when the URL has
            // none.
            var message = new HttpRequest
            {
                Method = method,
                Path = request.Url.AbsolutePath,
                QueryString = request.Url.Query,
                Privileges = new List<string>(_privileges)
            };
            // The whole body is read as text; a request without a body gives an empty string.
            using (var reader = new StreamReader(request.InputStream, request.ContentEncoding ?? Encoding.UTF8))
            {
                message.Body = reader.ReadToEnd();
            }

            message.Header.Properties[UserNamePropertyName] = _user;
            message.Header.Properties[UserIdPropertyName] = _userId;
            // Waits up to the configured timeout; when no reply arrives, the null passes through
            // to Write, which turns it into 504.
            return _messageService.PublishSynchronousMessage(message, _timeoutMilliseconds)?.ToMessage<HttpResponse>();
        }

        private static void Write(HttpResponse response, HttpListenerResponse output)
        {
            if (response == null)
            {
                output.StatusCode = (int)HttpStatusCode.GatewayTimeout;
                return;
            }

            output.StatusCode = (int)response.StatusCode;
            foreach (var header in response.Headers)
            {
                // Content-Type is set through the ContentType property, while every other header
                // is added as it is.
                if (string.Equals(header.Key, "Content-Type", StringComparison.OrdinalIgnoreCase))
                {
                    output.ContentType = header.Value;
                }
                else
                {
                    output.AddHeader(header.Key, header.Value);
                }
            }

            if (response.Body != null)
            {
                // The length is set before the body is written, so the response is sent with that
                // exact length; a null body sends no content.
                output.ContentLength64 = response.Body.Length;
                output.OutputStream.Write(response.Body, 0, response.Body.Length);
            }
        }

        /// <summary>
        /// Stops serving.
        /// </summary>
        public void Dispose()
        {
            // Closing the listener stops the accept loop, because its pending GetContextAsync
            // fails.
            _listener.Close();
            _messageService.Dispose();
        }
    }
}
