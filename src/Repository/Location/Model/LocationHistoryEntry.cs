/*
 * Holds one immutable history entry for an asset: its identifier, minion, system name, resource
 * URI, slot, parent, state and creation time, stored as a BSON document keyed by Id. Entries are
 * built only through the nested Builder, which requires an asset identifier and stamps the current
 * UTC time when no creation date was given. Equality compares the descriptive fields and state but
 * ignores Id and CreatedDate. The comparer sorts entries by CreatedDate instead, breaking ties
 * with SystemsManagementHelper.IsLocationActive.
 */
using System;
using System.Collections.Generic;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using NationalInstruments.Skyline.AssetPerformanceManagement.SystemsManagement;
using NationalInstruments.SystemApi;
using NationalInstruments.SystemsManagement;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Repository.Location.Model
{
    /// <summary>
    /// Orders entries chronologically, with null entries sorting before any non-null entry.
    /// </summary>
    internal class LocationHistoryEntryComparer : Comparer<LocationHistoryEntry>
    {
        /// <inheritdoc />
        public override int Compare(LocationHistoryEntry x, LocationHistoryEntry y)
        {
            if (x == null && y == null)
            {
                return 0;
            }

            if (x == null)
            {
                return -1;
            }

            if (y == null)
            {
                return 1;
            }

            // DateTime comparison uses ticks alone, so two values with equal ticks but different
            // Kind count as the same timestamp here.
            if (x.CreatedDate != y.CreatedDate)
            {
                return x.CreatedDate.CompareTo(y.CreatedDate);
            }

            // Reached only on equal timestamps; bool.CompareTo puts false before true, so an
            // inactive entry sorts ahead of an active one created at the same instant.
            var xActive = SystemsManagementHelper.IsLocationActive(x);
            var yActive = SystemsManagementHelper.IsLocationActive(y);
            return xActive.CompareTo(yActive);
        }
    }

    /// <summary>
    /// Value object pairing the system's connection state with the asset's presence; two instances
    /// are equal when both parts match.
    /// </summary>
    internal class AssetStateEntry
    {
        public AssetStateEntry(ConnectionState systemConnection, IsPresentStatus assetPresence)
        {
            SystemConnection = systemConnection;
            AssetPresence = assetPresence;
        }

        public ConnectionState SystemConnection { get; private set; }

        public IsPresentStatus AssetPresence { get; private set; }

        public bool Equals(AssetStateEntry other)
        {
            if (ReferenceEquals(other, null))
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            return SystemConnection == other.SystemConnection
                   && AssetPresence == other.AssetPresence;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // The exact type check makes an instance of a derived type unequal even when its
            // fields match.
            return obj.GetType() == GetType() && Equals((AssetStateEntry)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                var hashCode = SystemConnection.GetHashCode();
                // Combines the two hashes with the usual multiply-by-397 and XOR; unchecked lets
                // the multiplication wrap instead of throwing on overflow.
                hashCode = (hashCode * 397) ^ AssetPresence.GetHashCode();
                return hashCode;
            }
        }

        public static bool operator ==(AssetStateEntry left, AssetStateEntry right)
        {
            // The static object.Equals returns true for two nulls and false for one null, then
            // defers to the virtual Equals, so the operators never throw on null.
            return Equals(left, right);
        }

        public static bool operator !=(AssetStateEntry left, AssetStateEntry right)
        {
            return !Equals(left, right);
        }
    }

    internal class LocationHistoryEntry : IEquatable<LocationHistoryEntry>
    {
        /// <summary>
        /// Collects field values and produces a LocationHistoryEntry; setters return the builder so
        /// calls can be chained before Build.
        /// </summary>
        public class Builder
        {
            private ObjectId _id;
            private string _assetIdentifier;
            private string _minionId;
            private string _systemName;
            private string _resourceUri;
            private AssetStateEntry _assetState;
            private string _parent;
            private DateTime _createdDate;
            private bool _hasCreationDate;
            /// <summary>
            /// Starts at UnsetSlotNumber (-1) so a builder with no slot set stays distinct from a
            /// real slot 0.
            /// </summary>
            private int _slotNumber = UnsetSlotNumber;

            internal Builder()
            {
            }

            public LocationHistoryEntry Build()
            {
                // An empty string is rejected the same as null, so every built entry carries a
                // non-empty asset identifier.
                if (string.IsNullOrEmpty(_assetIdentifier))
                {
                    throw new InvalidOperationException("The asset identifier cannot be null.");
                }

                // The timestamp is taken when Build runs, not when the builder was created, so a
                // builder reused for two builds without WithCreatedDate stamps each with its own
                // time.
                if (!_hasCreationDate)
                {
                    _createdDate = DateTime.UtcNow;
                }

                return new LocationHistoryEntry
                {
                    Id = _id,
                    AssetIdentifier = _assetIdentifier,
                    MinionId = _minionId,
                    SystemName = _systemName,
                    Parent = _parent,
                    AssetState = _assetState,
                    ResourceUri = _resourceUri,
                    SlotNumber = _slotNumber,
                    CreatedDate = _createdDate
                };
            }

            /// <summary>
            /// Copies every descriptive field except Id and CreatedDate, so a copy gets a fresh
            /// timestamp unless WithCreatedDate is also called; a null entry throws
            /// NullReferenceException.
            /// </summary>
            public Builder From(LocationHistoryEntry entry)
            {
                _assetIdentifier = entry.AssetIdentifier;
                _minionId = entry.MinionId;
                _systemName = entry.SystemName;
                _parent = entry.Parent;
                _assetState = entry.AssetState;
                _resourceUri = entry.ResourceUri;
                _slotNumber = entry.SlotNumber;
                return this;
            }

            public Builder WithAssetIdentifier(string assetIdentifier)
            {
                _assetIdentifier = assetIdentifier;
                return this;
            }

            public Builder WithMinionId(string minionId)
            {
                _minionId = minionId;
                return this;
            }

            public Builder WithSystemName(string systemName)
            {
                _systemName = systemName;
                return this;
            }

            public Builder WithParent(string parent)
            {
                _parent = parent;
                return this;
            }

            public Builder WithState(AssetStateEntry assetState)
            {
                _assetState = assetState;
                return this;
            }

            public Builder WithResourceUri(string resourceUri)
            {
                _resourceUri = resourceUri;
                return this;
            }

            public Builder WithSlotNumber(int slotNumber)
            {
                _slotNumber = slotNumber;
                return this;
            }

            /// <summary>
            /// The flag, not the date value, records that a date was given, so even
            /// default(DateTime) passed here is kept rather than replaced by the current time.
            /// </summary>
            public Builder WithCreatedDate(DateTime date)
            {
                _createdDate = date;
                _hasCreationDate = true;
                return this;
            }
        }

        /// <summary>
        /// Private so entries can only come from the Builder, which enforces the asset identifier
        /// rule.
        /// </summary>
        private LocationHistoryEntry()
        {
        }

        /// <summary>
        /// BsonId maps this property to the document's _id field.
        /// </summary>
        [BsonId]
        public ObjectId Id { get; private set; }

        public string AssetIdentifier { get; private set; }

        public string MinionId { get; private set; }

        public string SystemName { get; private set; }

        public string ResourceUri { get; private set; }

        public int SlotNumber { get; private set; }

        public AssetStateEntry AssetState { get; private set; }

        public string Parent { get; private set; }

        public DateTime CreatedDate { get; private set; }

        /// <summary>
        /// Marker value meaning no slot was assigned; real slot numbers are expected to differ from
        /// it.
        /// </summary>
        public const int UnsetSlotNumber = -1;

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            return obj.GetType() == GetType() && Equals((LocationHistoryEntry)obj);
        }

        /// <summary>
        /// Id and CreatedDate are left out, so two entries describing the same asset placement and
        /// state compare equal even when recorded at different times.
        /// </summary>
        public bool Equals(LocationHistoryEntry other)
        {
            if (ReferenceEquals(other, null))
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            return string.Equals(AssetIdentifier, other.AssetIdentifier)
                   && string.Equals(MinionId, other.MinionId)
                   && string.Equals(ResourceUri, other.ResourceUri)
                   && string.Equals(SystemName, other.SystemName)
                   && SlotNumber == other.SlotNumber
                   && Equals(AssetState, other.AssetState)
                   && string.Equals(Parent, other.Parent);
        }

        /// <summary>
        /// Hashes exactly the fields Equals compares, so equal entries get equal hash codes; null
        /// strings and state contribute 0.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                var hashCode = AssetIdentifier?.GetHashCode() ?? 0;
                hashCode = (hashCode * 397) ^ (MinionId?.GetHashCode() ?? 0);
                hashCode = (hashCode * 397) ^ (SystemName?.GetHashCode() ?? 0);
                hashCode = (hashCode * 397) ^ (ResourceUri?.GetHashCode() ?? 0);
                hashCode = (hashCode * 397) ^ SlotNumber;
                hashCode = (hashCode * 397) ^ (AssetState?.GetHashCode() ?? 0);
                hashCode = (hashCode * 397) ^ (Parent?.GetHashCode() ?? 0);
                return hashCode;
            }
        }

        public static bool operator ==(LocationHistoryEntry left, LocationHistoryEntry right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(LocationHistoryEntry left, LocationHistoryEntry right)
        {
            return !Equals(left, right);
        }

        /// <summary>
        /// Entry point for creating entries, returning a fresh builder with the slot unset and no
        /// creation date.
        /// </summary>
        public static Builder CreateBuilder()
        {
            return new Builder();
        }
    }
}
