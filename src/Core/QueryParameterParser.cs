/*
 * Reads typed values from a URI's query parameters: absent or empty values give the caller's
 * default, enums go through Enum.Parse and other types through Convert.ChangeType.
 */
using System;
using System.Collections.Specialized;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Core
{
    internal class QueryParameterParser
    {
        private readonly NameValueCollection _parameters;

        public QueryParameterParser(UriTemplateMatch uriTemplateMatch)
        {
            _parameters = uriTemplateMatch.QueryParameters;
        }

        public T GetValueOrDefault<T>(string parameterName, T defaultValue)
            where T : IConvertible
        {
            var valueString = _parameters[parameterName];

            if (string.IsNullOrEmpty(valueString))
            {
                return defaultValue;
            }

            return Parse<T>(valueString);
        }

        private T Parse<T>(string valueString)
        {
            if (!typeof(T).IsEnum)
            {
                // Uses the current culture; for example "25" becomes 25 as an int and "true"
                // becomes true as a bool.
                return (T)Convert.ChangeType(valueString, typeof(T));
            }

            return (T)Enum.Parse(typeof(T), valueString);
        }
    }
}
