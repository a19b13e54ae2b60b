/*
 * Keeps the service policy as one document without an identifier. Each write uses an empty filter
 * and changes only CalibrationPolicy.DaysForApproachingCalibrationDueDate. InsertOrUpdate upserts
 * and Update does not, while the batch Update always throws.
 */
using MongoDB.Driver;
using NationalInstruments.Skyline.DataStore.Providers.Mongo;
using NationalInstruments.Skyline.AssetPerformanceManagement.Repository.Policies.Model;
using System;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Repository
{   internal class MongoServicePolicyProvider : BaseMongoUpdatableDataProvider<ServicePolicyEntry>
    {
    public MongoServicePolicyProvider(IMongoDataContext context, string documentName) : base(context, documentName)
    { 
    }

    public override void InsertOrUpdate(ServicePolicyEntry item)
    {
      var updateOperation = CreateUpdateOperationForServicePolicy(item, true);
      Update(updateOperation);
    }

    private MongoUpdateOperation<ServicePolicyEntry> CreateUpdateOperationForServicePolicy(ServicePolicyEntry updatedItem, bool isUpsert)
    {
      // The empty filter matches every document. On upsert into an empty collection, a new
      // document holding only the set field is created.
      var filter = Builders<ServicePolicyEntry>.Filter.Empty;
      var update = ToUpdateDefinition(updatedItem);

      return new MongoUpdateOperation<ServicePolicyEntry>(filter, update, isUpsert);
    }

    private UpdateDefinition<ServicePolicyEntry> ToUpdateDefinition(ServicePolicyEntry servicePolicyEntry)
    {
      // Only this nested field is written, so other policy values on the entry are not stored. A
      // null CalibrationPolicy on the input throws while the value is read.
      return Builders<ServicePolicyEntry>.Update
        .Set(p => p.CalibrationPolicy.DaysForApproachingCalibrationDueDate, servicePolicyEntry.CalibrationPolicy.DaysForApproachingCalibrationDueDate);
    }

    public override void Update(ServicePolicyEntry updatedItem)
    {
      var updateOperation = CreateUpdateOperationForServicePolicy(updatedItem, false);
      Update(updateOperation);
    }

    public override void Update(System.Collections.Generic.IEnumerable<ServicePolicyEntry> updatedItems)
    {
      // Throws for every call, even with an empty sequence.
      throw new NotSupportedException();
    }

  }
}
