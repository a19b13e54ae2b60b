/*
 * An exception for duplicate keys that can carry the items that were processed and the items found
 * to be duplicates. It writes both sequences into serialization data alongside the base exception
 * fields and reads them back.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Repository
{
    [Serializable]
    public class ProviderDuplicateKeyException<T> : Exception
        where T : class
    {
        public ProviderDuplicateKeyException() { }

        public ProviderDuplicateKeyException(string message) : base(message)  { }

        public ProviderDuplicateKeyException(string message, Exception inner) : base(message, inner) { }

        /// <summary>
        /// Deserialization constructor that reads both sequences back under the property names
        /// GetObjectData stored them with, so the two methods must stay in step.
        /// </summary>
        protected ProviderDuplicateKeyException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            ProcessedItems = (IEnumerable<T>)info.GetValue(nameof(ProcessedItems), typeof(IEnumerable<T>));
            DuplicateItems = (IEnumerable<T>)info.GetValue(nameof(DuplicateItems), typeof(IEnumerable<T>));
        }

        public ProviderDuplicateKeyException(string message, IEnumerable<T> processedItems, IEnumerable<T> duplicateItems) : base(message)
        {
            ProcessedItems = processedItems;
            DuplicateItems = duplicateItems;
        }

        /// <summary>
        /// A null info is rejected before anything is written. Each sequence is then stored under
        /// its property name, and the base class adds the message and the other exception state.
        /// </summary>
        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            if (info == null)
            {
                throw new ArgumentNullException(nameof(info));
            }

            info.AddValue(nameof(ProcessedItems), ProcessedItems);
            info.AddValue(nameof(DuplicateItems), DuplicateItems);

            base.GetObjectData(info, context);
        }

        public IEnumerable<T> ProcessedItems { get; set; }

        public IEnumerable<T> DuplicateItems { get; set; }
    }
}
