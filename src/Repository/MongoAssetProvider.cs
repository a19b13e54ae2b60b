/*
 * Keeps asset records in a Mongo collection, matching each stored document by its AssetIdentifier
 * and writing chosen fields plus LastUpdatedDate instead of replacing the whole document. The
 * constructor asks for indexes on AssetIdentifier, SupportsAnyCalibration and
 * SupportsExternalCalibration. Every write builds a filter on the identifier and an update
 * definition, then wraps both in a MongoUpdateOperation. InsertOrUpdate passes upsert true and
 * every Update overload passes false. Callers can either take the default field list or pass the
 * properties to write, per asset or for a batch keyed by identifier.
 */
using System.Collections.Generic;
using System.Linq;
using MongoDB.Driver;
using NationalInstruments.Skyline.DataStore.Interfaces;
using NationalInstruments.Skyline.DataStore.Providers.Mongo;
using NationalInstruments.Skyline.AssetPerformanceManagement.Repository.Asset;
using NationalInstruments.Skyline.AssetPerformanceManagement.Repository.Asset.Model;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Repository
{
  internal class MongoAssetProvider : BaseMongoUpdatableDataProvider<AssetEntry>, IAssetProvider
  {
    public MongoAssetProvider(IMongoDataContext context, string documentName) : base(context, documentName)
    {
      // Indexes are requested while the provider is being built, so each new instance issues these
      // three requests.
      CreateIndexes();
    }

    private void CreateIndexes()
    {
      var assetIdentifierSpecification = new MongoIndexSpecification<AssetEntry>(Builders<AssetEntry>.IndexKeys.Ascending(t => t.AssetIdentifier), "AssetIdentifier", true);
      CreateIndex(assetIdentifierSpecification);

      var supportsAnyCalibrationSpecification = new MongoIndexSpecification<AssetEntry>(Builders<AssetEntry>.IndexKeys.Ascending(t => t.SupportsAnyCalibration), "SupportsAnyCalibration");
      CreateIndex(supportsAnyCalibrationSpecification);

      var supportsExternalCalibrationSpecification = new MongoIndexSpecification<AssetEntry>(Builders<AssetEntry>.IndexKeys.Ascending(t => t.SupportsExternalCalibration), "SupportsExternalCalibration");
      CreateIndex(supportsExternalCalibrationSpecification);
    }
    
    /// <summary>
    /// Upsert is on, so if no stored document has this AssetIdentifier, the driver inserts one
    /// holding the identifier from the equality filter plus the set fields.
    /// </summary>
    public override void InsertOrUpdate(AssetEntry item)
    {
      var updateOperation = CreateUpdateOperationForAsset(item, true);
      Update(updateOperation);
    }

    private MongoUpdateOperation<AssetEntry> CreateUpdateOperationForAsset(AssetEntry updatedItem, bool isUpsert)
    {
      var filter = GetUniqueIdentifierFilterDefinition(updatedItem);
      var update = ToUpdateDefinition(updatedItem);

      return new MongoUpdateOperation<AssetEntry>(filter, update, isUpsert);
    }

    private FilterDefinition<AssetEntry> GetUniqueIdentifierFilterDefinition(AssetEntry asset)
    {
      // The identifier value is read from the asset when the filter is built, so later changes to
      // the entry don't alter this filter.
      return Builders<AssetEntry>.Filter.Where(a => a.AssetIdentifier == asset.AssetIdentifier);
    }

    private UpdateDefinition<AssetEntry> ToUpdateDefinition(AssetEntry asset)
    {
      // This list is used by InsertOrUpdate and the single and batch Update overloads that take no
      // property list.
      var properties = new List<UpdatableAssetProperty>()
      {
          UpdatableAssetProperty.Location,
          UpdatableAssetProperty.ExternalCalibration,
          UpdatableAssetProperty.SelfCalibration,
          UpdatableAssetProperty.TemperatureSensors,
          UpdatableAssetProperty.AssetName,
          UpdatableAssetProperty.FirmwareVersion,
          UpdatableAssetProperty.HardwareVersion,
          UpdatableAssetProperty.VisaResourceName,
          UpdatableAssetProperty.SupportsAnyCalibration,
          UpdatableAssetProperty.SupportsSelfCalibration,
          UpdatableAssetProperty.SupportsExternalCalibration,
          UpdatableAssetProperty.Keywords,
          UpdatableAssetProperty.Properties
      };

      // Non-NI assets also get NonNIAssetSupportsCalibration, which writes SupportsAnyCalibration
      // and SupportsExternalCalibration through its own case.
      if (!asset.IsNIAsset)
      {
        properties.Add(UpdatableAssetProperty.NonNIAssetSupportsCalibration);
      }

      return ToUpdateDefinition(asset, properties);
    }

    private UpdateDefinition<AssetEntry> ToUpdateDefinition(AssetEntry asset, IEnumerable<UpdatableAssetProperty> properties)
    {
      // LastUpdatedDate is written whatever the list holds, so an empty list still gives a usable
      // update. For example, properties = [AssetName] sets LastUpdatedDate and AssetName and
      // leaves every other stored field as it was.
      var updateOperation = Builders<AssetEntry>.Update.Set(a => a.LastUpdatedDate, asset.LastUpdatedDate);
      foreach (var property in properties)
      {
        // Set returns a new combined definition rather than changing the old one, so each result
        // is assigned back. Values with no matching case fall to default and write nothing.
        switch (property)
        {
          case UpdatableAssetProperty.Location:
            updateOperation = updateOperation.Set(t => t.Location, asset.Location);
            break;
          case UpdatableAssetProperty.ExternalCalibration:
            updateOperation = updateOperation.Set(t => t.ExternalCalibration, asset.ExternalCalibration);
            break;
          case UpdatableAssetProperty.SelfCalibration:
            updateOperation = updateOperation.Set(t => t.SelfCalibration, asset.SelfCalibration);
            break;
          case UpdatableAssetProperty.TemperatureSensors:
            updateOperation = updateOperation.Set(a => a.TemperatureSensors, asset.TemperatureSensors);
            break;
          case UpdatableAssetProperty.AssetName:
            updateOperation = updateOperation.Set(a => a.AssetName, asset.AssetName);
            break;
          case UpdatableAssetProperty.NonNIAssetSupportsCalibration:
            // This one value writes two fields, so both calibration flags are sent together.
            updateOperation = updateOperation.Set(a => a.SupportsAnyCalibration, asset.SupportsAnyCalibration);
            updateOperation = updateOperation.Set(a => a.SupportsExternalCalibration, asset.SupportsExternalCalibration);
            break;
          case UpdatableAssetProperty.FirmwareVersion:
            updateOperation = updateOperation.Set(a => a.FirmwareVersion, asset.FirmwareVersion);
            break;
          case UpdatableAssetProperty.HardwareVersion:
            updateOperation = updateOperation.Set(a => a.HardwareVersion, asset.HardwareVersion);
            break;
          case UpdatableAssetProperty.VisaResourceName:
            updateOperation = updateOperation.Set(a => a.VisaResourceName, asset.VisaResourceName);
            break;
          case UpdatableAssetProperty.SupportsAnyCalibration:
            updateOperation = updateOperation.Set(a => a.SupportsAnyCalibration, asset.SupportsAnyCalibration);
            break;
          case UpdatableAssetProperty.SupportsSelfCalibration:
            updateOperation = updateOperation.Set(a => a.SupportsSelfCalibration, asset.SupportsSelfCalibration);
            break;
          case UpdatableAssetProperty.SupportsExternalCalibration:
            updateOperation = updateOperation.Set(a => a.SupportsExternalCalibration, asset.SupportsExternalCalibration);
            break;
          case UpdatableAssetProperty.Keywords:
            updateOperation = updateOperation.Set(a => a.Keywords, asset.Keywords);
            break;
          case UpdatableAssetProperty.Properties:
            updateOperation = updateOperation.Set(a => a.Properties, asset.Properties);
            break;
          default:
            break;
        }
      }
      return updateOperation;
    }

    /// <summary>
    /// Without upsert, an asset whose identifier isn't stored matches nothing and no document is
    /// created.
    /// </summary>
    public override void Update(AssetEntry updatedItem)
    {
      var updateOperation = CreateUpdateOperationForAsset(updatedItem, false);
      Update(updateOperation);
    }

    public override void Update(IEnumerable<AssetEntry> updatedItems)
    {
      // Select is lazy, so each operation is built only when base.Update enumerates the sequence.
      var updateOps = updatedItems.Select(updatedItem => CreateUpdateOperationForAsset(updatedItem, false));

      base.Update(updateOps);
    }

    /// <summary>
    /// Writes only the listed fields plus LastUpdatedDate, and never inserts a missing asset.
    /// </summary>
    public void Update(AssetEntry updatedItem, IEnumerable<UpdatableAssetProperty> properties)
    {
      var updateOperation = CreateUpdateOperationForAsset(updatedItem, false, properties);
      Update(updateOperation);
    }

    private MongoUpdateOperation<AssetEntry> CreateUpdateOperationForAsset(AssetEntry updatedItem, bool isUpsert, IEnumerable<UpdatableAssetProperty> properties)
    {
      var filter = GetUniqueIdentifierFilterDefinition(updatedItem);
      var update = ToUpdateDefinition(updatedItem, properties);

      return new MongoUpdateOperation<AssetEntry>(filter, update, isUpsert);
    }

    public void Update(IEnumerable<AssetEntry> updatedItems, IDictionary<string, IEnumerable<UpdatableAssetProperty>> properties)
    {
      // Each asset's field list is looked up by its AssetIdentifier. A missing key throws
      // KeyNotFoundException, and because Select is lazy, the throw happens while base.Update
      // enumerates.
      var updateOps = updatedItems.Select(updatedItem => CreateUpdateOperationForAsset(updatedItem, false, properties[updatedItem.AssetIdentifier]));

      base.Update(updateOps);
    }
  }
}
