/*
 * Pairs a system connection state with an asset presence status. The nested mapper copies both
 * from a stored state entry, and instances are compared by value. Equality and the hash both use
 * only these two enum values, so two instances with the same pair are interchangeable as keys.
 */
using System;
using NationalInstruments.Skyline.AssetPerformanceManagement.Core;
using NationalInstruments.Skyline.AssetPerformanceManagement.Repository.Location.Model;
using Newtonsoft.Json;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Location.Model
{
    internal class AssetState : IEquatable<AssetState>
    {
        [JsonProperty]
        public SystemConnectionState SystemConnection { get; private set; }

        [JsonProperty]
        public AssetPresenceStatus AssetPresence { get; private set; }

        public static IModelMapper<AssetStateEntry, AssetState> CreateMapper()
        {
            return new AssetStateMapper();
        }

        #region Equality members

        public bool Equals(AssetState other)
        {
            if (other == null)
                return false;

            if (ReferenceEquals(this, other))
                return true;

            // Enums compare by their underlying value, so after the null check above no further
            // null handling is needed.
            return SystemConnection == other.SystemConnection && AssetPresence == other.AssetPresence;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            if (ReferenceEquals(this, obj))
                return true;

            return obj.GetType() == GetType() && Equals((AssetState)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Example: with underlying values 1 and 2, the hash is 1 * 397 ^ 2 = 399. Swapping
                // them gives 2 * 397 ^ 1 = 795, so the order of the fields matters.
                var hashCode = (int)SystemConnection;
                hashCode = (hashCode * 397) ^ (int)AssetPresence;
                return hashCode;
            }
        }

        public static bool operator ==(AssetState left, AssetState right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(AssetState left, AssetState right)
        {
            return !Equals(left, right);
        }

        #endregion

        public class AssetStateMapper : IModelMapper<AssetStateEntry, AssetState>
        {
            internal AssetStateMapper() { }

            public AssetState MapTo(AssetStateEntry source)
            {
                return new AssetState
                {
                    SystemConnection = (SystemConnectionState)source.SystemConnection,
                    AssetPresence = (AssetPresenceStatus)source.AssetPresence
                };
            }
        }
    }
}
