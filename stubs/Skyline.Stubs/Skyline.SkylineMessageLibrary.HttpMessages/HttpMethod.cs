// Stand-in for the HTTP message types (NationalInstruments.Skyline.SkylineMessageLibrary.HttpMessages).
namespace NationalInstruments.Skyline.SkylineMessageLibrary.HttpMessages
{
    /// <summary>
    /// The method of an HTTP request as it travels in an <see cref="HttpRequest"/>. In JSON it is
    /// written by name ("HttpGet"); a number is read too.
    /// </summary>
    public enum HttpMethod
    {
        /// <summary>GET.</summary>
        HttpGet,

        /// <summary>POST.</summary>
        HttpPost,

        /// <summary>PUT.</summary>
        HttpPut,

        /// <summary>PATCH.</summary>
        HttpPatch,

        /// <summary>DELETE.</summary>
        HttpDelete
    }
}
