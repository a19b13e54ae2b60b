/*
 * Immutable request body holding the ids it is constructed with, stored as passed without copying.
 */
using System.Collections.Generic;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Http.Requests
{
    internal class DeleteAssetsHttpRequestBody
    {
        public DeleteAssetsHttpRequestBody(IEnumerable<string> ids)
        {
            Ids = ids;
        }
        public IEnumerable<string> Ids { get; }
    }
}
