#pragma warning disable 1591
namespace Obvelio.OfficeTFSConnector.Common
{
    using System;

    /// <summary>
    /// Represents an exception that occurred while connecting to TFS server.
    /// </summary>
    [Serializable]
    public class TfsException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TfsException"/> class.
        /// </summary>
        public TfsException()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TfsException"/> class with specified error message.
        /// </summary>
        /// <param name="message">The error message.</param>
        public TfsException(string message) : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TfsException"/> class with error message and
        /// an exception details.
        /// </summary>
        /// <param name="message">The error message.</param>
        /// <param name="inner">The exception inner exception</param>
        public TfsException(string message, Exception inner) : base(message, inner)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TfsException"/> 
        /// class with serialization info and a streaming context.
        /// </summary>
        /// <param name="info">The serialization info.</param>
        /// <param name="context">The stream context.</param>
        protected TfsException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
        {
        }
    }
}
#pragma warning restore 1591
