/*
 * Exception that carries an ErrorCode in its Error property and keeps it across serialization by
 * writing it under the "Error" key and reading it back in the protected constructor. Only the
 * ErrorCode constructor sets Error; the others leave it unset.
 */
using NationalInstruments.Skyline.MessageBus;
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Errors
{
    [Serializable]
    public class OperationException : Exception
    {
        public OperationException()
        {
        }

        public OperationException(string message)
            : base(message)
        {
        }

        public OperationException(string message, Exception exception)
            : base(message, exception)
        {
        }

        public OperationException(ErrorCode errorCode)
        {
            Error = errorCode;
        }

        protected OperationException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            Error = (ErrorCode)info.GetValue("Error", typeof(ErrorCode));
        }

        public ErrorCode Error { get; }

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            if (info == null)
            {
                throw new ArgumentNullException("info");
            }
                
            // Added before the base call; the key must match the one read in the deserialization
            // constructor.
            info.AddValue("Error", Error);

            base.GetObjectData(info, context);
        }
    }
}
