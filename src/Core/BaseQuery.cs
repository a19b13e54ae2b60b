/*
 * Base for queries read from a URI: ParseFromUri rejects a null match, then stores a
 * QueryParameterParser that overrides read from after calling this base.
 */
using System;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Core
{
    internal abstract class BaseQuery
    {
        internal QueryParameterParser Parser { get; set; }

        internal virtual void ParseFromUri(UriTemplateMatch uri)
        {
            if (uri == null)
            {
                throw new ArgumentNullException(nameof(uri));
            }

            Parser = new QueryParameterParser(uri);
        }
    }
}
