/*
 * Describes one recorded location of an asset: the same placement fields as AssetLocation plus the
 * record's id and the time it was created. Instances come only from the nested mapper. It reads a
 * stored history entry, turns its id into a string and turns its state into an AssetState through
 * that type's mapper. Equality and the hash cover all eight properties, including Timestamp, so
 * two records that differ only in time are distinct.
 */
using System;
using NationalInstruments.Skyline.AssetPerformanceManagement.Core;
using NationalInstruments.Skyline.AssetPerformanceManagement.Repository.Location.Model;
using Newtonsoft.Json;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Location.Model
{
    class LocationHistoryModel : IEquatable<LocationHistoryModel>
    {
        /// <summary>
        /// Private so that, in code, the nested mapper is the only way to build an instance.
        /// Json.NET reaches the properties through their JsonProperty attributes.
        /// </summary>
        private LocationHistoryModel()
        {
        }

        [JsonProperty]
        public string Id { get; private set; }

        [JsonProperty]
        public string MinionId { get; private set; }

        [JsonProperty]
        public string Parent { get; private set; }

        [JsonProperty]
        public string ResourceUri { get; private set; }

        [JsonProperty]
        public int SlotNumber { get; private set; }

        [JsonProperty]
        public string SystemName { get; private set; }

        [JsonProperty]
        public AssetState State { get; private set; }

        [JsonProperty]
        public DateTime Timestamp { get; private set; }

        /// <summary>
        /// Internal, and returns a new mapper on each call. The mapper class itself is private to
        /// this type.
        /// </summary>
        internal static IModelMapper<LocationHistoryEntry, LocationHistoryModel> CreateMapper()
        {
            return new LocationHistoryModelMapper();
        }

        #region Equality members

        /// <summary>
        /// No == operator is defined for this type, so == compares references. Use Equals to
        /// compare by value.
        /// </summary>
        public bool Equals(LocationHistoryModel other)
        {
            if (other == null) return false;
            if (ReferenceEquals(this, other)) return true;
            // Timestamp.Equals compares DateTime ticks only, so two times with equal ticks but a
            // different Kind still match.
            return string.Equals(Id, other.Id) 
                && string.Equals(MinionId, other.MinionId) 
                && string.Equals(Parent, other.Parent) 
                && string.Equals(ResourceUri, other.ResourceUri) 
                && SlotNumber == other.SlotNumber 
                && string.Equals(SystemName, other.SystemName) 
                && Equals(State, other.State) 
                && Timestamp.Equals(other.Timestamp);
        }

        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            if (ReferenceEquals(this, obj)) return true;
            // The exact type check keeps a subclass from comparing equal to a plain model.
            return obj.GetType() == GetType() && Equals((LocationHistoryModel)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                int hashCode = (Id != null ? Id.GetHashCode() : 0);
                hashCode = (hashCode*397) ^ (MinionId != null ? MinionId.GetHashCode() : 0);
                hashCode = (hashCode*397) ^ (Parent != null ? Parent.GetHashCode() : 0);
                hashCode = (hashCode*397) ^ (ResourceUri != null ? ResourceUri.GetHashCode() : 0);
                // SlotNumber is an int, whose hash is its own value, so it is mixed in directly.
                // For example, a running hash of 1 with slot 4 gives 397 ^ 4 = 393.
                hashCode = (hashCode*397) ^ SlotNumber;
                hashCode = (hashCode*397) ^ (SystemName != null ? SystemName.GetHashCode() : 0);
                // State is a reference type and may be null; null adds 0, in line with Equals
                // treating two null states as equal.
                hashCode = (hashCode*397) ^ (State != null ? State.GetHashCode() : 0);
                hashCode = (hashCode*397) ^ Timestamp.GetHashCode();
                return hashCode;
            }
        }

        #endregion

        class LocationHistoryModelMapper : IModelMapper<LocationHistoryEntry, LocationHistoryModel>
        {
            public LocationHistoryModel MapTo(LocationHistoryEntry source)
            {
                // Id is stored as text, so the model's id is whatever source.Id.ToString()
                // produces. Timestamp takes the entry's CreatedDate, and a null source throws
                // NullReferenceException.
                return new LocationHistoryModel
                {
                    Id = source.Id.ToString(),
                    MinionId = source.MinionId,
                    Parent = source.Parent,
                    ResourceUri = source.ResourceUri,
                    SlotNumber = source.SlotNumber,
                    SystemName = source.SystemName,
                    State = AssetState.CreateMapper().MapTo(source.AssetState),
                    Timestamp = source.CreatedDate
                };
            }
        }
    }
}
