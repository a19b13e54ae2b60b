/*
 * Holds where an asset sits together with its connection and presence state. It is built from a
 * stored location history entry by the nested mapper and compared by value. Equality covers all
 * six properties, and State is compared through AssetState's own value equality. The hash mixes
 * the same fields, so equal locations hash alike. The JsonProperty attributes let Json.NET fill
 * the private setters when it reads the object back.
 */
using System;
using NationalInstruments.Skyline.AssetPerformanceManagement.Core;
using NationalInstruments.Skyline.AssetPerformanceManagement.Repository.Location.Model;
using Newtonsoft.Json;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Location.Model
{
    internal class AssetLocation : IEquatable<AssetLocation>
    {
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

        /// <summary>
        /// Returns a new mapper on each call. The mapper's constructor is internal, so code outside
        /// the assembly gets one only through this method.
        /// </summary>
        public static IModelMapper<LocationHistoryEntry, AssetLocation> CreateMapper()
        {
            return new AssetLocationMapper();
        }

        #region Equality members

        public bool Equals(AssetLocation other)
        {
            if (other == null)
                return false;

            if (ReferenceEquals(this, other))
                return true;

            // Strings compare ordinally, and null equals null. State goes through static
            // object.Equals, so two null states match; otherwise AssetState.Equals decides.
            return string.Equals(MinionId, other.MinionId) &&
                string.Equals(Parent, other.Parent) &&
                string.Equals(ResourceUri, other.ResourceUri) &&
                SlotNumber == other.SlotNumber &&
                string.Equals(SystemName, other.SystemName) &&
                Equals(State, other.State);
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            if (ReferenceEquals(this, obj))
                return true;

            // Requires the exact runtime type, so an instance of a subclass never equals a plain
            // AssetLocation, even with the same values.
            return obj.GetType() == GetType() && Equals((AssetLocation) obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Multiplying by 397 before each XOR makes the order of fields count. Unchecked
                // lets the product wrap instead of throwing. A null field contributes 0.
                int hashCode = (MinionId != null ? MinionId.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (Parent != null ? Parent.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (ResourceUri != null ? ResourceUri.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ SlotNumber.GetHashCode();
                hashCode = (hashCode * 397) ^ (SystemName != null ? SystemName.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (State != null ? State.GetHashCode() : 0);
                return hashCode;
            }
        }

        public static bool operator ==(AssetLocation left, AssetLocation right)
        {
            // Goes through static object.Equals, which returns true when both sides are null and
            // false when only one is. Otherwise it calls the Equals(object) override.
            return Equals(left, right);
        }

        public static bool operator !=(AssetLocation left, AssetLocation right)
        {
            return !Equals(left, right);
        }

        #endregion

        public class AssetLocationMapper : IModelMapper<LocationHistoryEntry, AssetLocation>
        {
            internal AssetLocationMapper(){}

            public AssetLocation MapTo(LocationHistoryEntry source)
            {
                // A null source throws NullReferenceException. State is built by a fresh
                // AssetState mapper from the entry's own state record.
                return new AssetLocation
                {
                    MinionId = source.MinionId,
                    Parent = source.Parent,
                    ResourceUri = source.ResourceUri,
                    SlotNumber = source.SlotNumber,
                    SystemName = source.SystemName,
                    State = AssetState.CreateMapper().MapTo(source.AssetState)
                };
            }
        }
    }
}
