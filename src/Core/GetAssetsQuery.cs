/*
 * Asset-list query that adds a calibratable-only flag to the paging and response-format options it
 * inherits. It is filled either by ParseFromUri, which runs the base parsers first so Parser
 * exists before the flag is read, or by the nested fluent Builder, which copies its fields into a
 * new instance without ever setting Parser.
 */
using System;
using NationalInstruments.Skyline.AssetPerformanceManagement.Http;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Core
{
    internal class GetAssetsQuery : ResponseFormatQuery
    {
        public const bool DefaultCalibratableOnly = false;

        public bool CalibratableOnly { get; protected set; }

        internal override void ParseFromUri(UriTemplateMatch uri)
        {
            base.ParseFromUri(uri);
            // A missing or empty parameter yields false.
            CalibratableOnly = Parser.GetValueOrDefault(AssetPerformanceManagementHttpConstants.CalibratableOnlyQueryParameter, DefaultCalibratableOnly);
        }

        internal static Builder CreateBuilder()
        {
            return new Builder();
        }

        internal class Builder
        {
            private bool _calibratableOnly;
            private ResponseFormat _responseFormat;
            private ResponseDestination _destination;
            private int _skip;
            /// <summary>
            /// Take starts at DefaultTake; the other fields keep C# defaults (false, 0, null, and
            /// each enum's zero value) until a With method sets them.
            /// </summary>
            private int _take = DefaultTake;
            private string _orderBy;
            private bool _orderByDescending;

            internal Builder() { }

            /// <summary>
            /// Assignments go through the protected setters, so Skip below 0 becomes 0 and Take
            /// below -1 becomes -1; each call returns a new query from the current field values.
            /// </summary>
            public GetAssetsQuery Build()
            {
                return new GetAssetsQuery
                {
                    CalibratableOnly = _calibratableOnly,
                    ResponseFormat = _responseFormat,
                    Destination = _destination,
                    Skip = _skip,
                    Take = _take,
                    OrderBy = _orderBy,
                    OrderByDescending = _orderByDescending
                };
            }

            /// <summary>
            /// Each With method overwrites one field and returns this builder, so calls chain and
            /// the last value set wins.
            /// </summary>
            public Builder WithCalibratableOnly(bool calibratableOnly)
            {
                _calibratableOnly = calibratableOnly;
                return this;
            }

            public Builder WithResponseFormat(ResponseFormat responseFormat)
            {
                _responseFormat = responseFormat;
                return this;
            }

            public Builder WithDestination(ResponseDestination destination)
            {
                _destination = destination;
                return this;
            }

            public Builder WithSkip(int skip)
            {
                _skip = skip;
                return this;
            }

            public Builder WithTake(int take)
            {
                _take = take;
                return this;
            }

            public Builder WithOrderBy(string orderBy)
            {
                _orderBy = orderBy;
                return this;
            }

            public Builder WithOrderByDescending(bool orderByDescending)
            {
                _orderByDescending = orderByDescending;
                return this;
            }
        }
    }
}
