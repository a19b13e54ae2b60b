// Stand-in for the HTTP utilities (NationalInstruments.Skyline.SkylineUtilities.Http).
using NationalInstruments.Skyline.MessageBus;

namespace NationalInstruments.Skyline.SkylineUtilities.Http
{
    /// <summary>
    /// The outcome of reading a request's JSON body as T: either the object or the error that
    /// says why the body could not be read.
    /// </summary>
    /// <typeparam name="T">The type the body was read as.</typeparam>
    public class DeserializedRequest<T>
    {
        internal DeserializedRequest(T result)
        {
            Result = result;
        }

        internal DeserializedRequest(Error error)
        {
            Error = error;
        }

        /// <summary>
        /// The body read as T; default when <see cref="HasError"/> is true.
        /// </summary>
        public T Result { get; }

        /// <summary>
        /// Why the body could not be read; null when it could.
        /// </summary>
        public Error Error { get; }

        /// <summary>
        /// Whether the body could not be read.
        /// </summary>
        public bool HasError => Error != null;
    }
}
