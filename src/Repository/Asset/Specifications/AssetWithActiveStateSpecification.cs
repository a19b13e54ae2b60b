using System;
using System.Linq.Expressions;
using NationalInstruments.Skyline.AssetPerformanceManagement.Core.Specifications;
using NationalInstruments.Skyline.AssetPerformanceManagement.Repository.Asset.Model;
using NationalInstruments.Skyline.SkylineMessageLibrary.AssetPerformanceManagementMessageObjects;
using NationalInstruments.SystemApi;
using NationalInstruments.SystemsManagement;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Repository.Asset.Specifications
{
    /// <summary>
    /// An asset counts as active only when it is present and its system connection is Connected,
    /// LimitedConnection or SecondaryConnection.
    /// </summary>
    internal class AssetWithActiveStateSpecification : Specification<AssetEntry>
    {
        private readonly QueryOperator _queryOperator;

        public AssetWithActiveStateSpecification(QueryOperator queryOperator)
        {
            _queryOperator = queryOperator;
        }

		// Default constructor is to return active assets
        public AssetWithActiveStateSpecification() : this(true)
        {
        }

		/// <summary>
		/// True selects active assets through Equals, false selects inactive ones through DoesNotEqual.
		/// </summary>
		public AssetWithActiveStateSpecification(bool shouldEqual) : this(shouldEqual ? QueryOperator.Equals : QueryOperator.DoesNotEqual) { }

		public override Expression<Func<AssetEntry, bool>> ToExpression()
        {
            switch (_queryOperator)
            {
                case QueryOperator.Equals:
                    return asset =>
                        (asset.Location.AssetState.SystemConnection == ConnectionState.Connected ||
                         asset.Location.AssetState.SystemConnection == ConnectionState.LimitedConnection ||
                         asset.Location.AssetState.SystemConnection == ConnectionState.SecondaryConnection) &&
                        asset.Location.AssetState.AssetPresence == IsPresentStatus.Present;
                case QueryOperator.DoesNotEqual:
                    // DoesNotEqual is the exact negation of the active condition, so it includes assets
                    // that are connected but not present, and present but disconnected.
                    return asset => !( //NOT ACTIVE
                            (asset.Location.AssetState.SystemConnection == ConnectionState.Connected ||
                             asset.Location.AssetState.SystemConnection == ConnectionState.LimitedConnection ||
                             asset.Location.AssetState.SystemConnection == ConnectionState.SecondaryConnection) &&
                            asset.Location.AssetState.AssetPresence == IsPresentStatus.Present);
                default:
                    // Only Equals and DoesNotEqual are supported; other operators throw when the
                    // expression is built.
                    throw new ArgumentOutOfRangeException(_queryOperator.ToString());
            }
        }

    }
}
