using System;
using System.Runtime.Serialization;
using VALVIVEX.Tools.Exceptions;

namespace ETrzby
{
    /// <summary>
    /// Represents the exception thrown when server responds with invalid response or this client uses 
    /// old server contract.
    /// </summary>
    [Serializable]
    public class ServerContractTooOldException : UserException
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ServerContractTooOldException" /> class.
        /// </summary>
        public ServerContractTooOldException() : this(Properties.Resources.ETRZBY_SERVER_CONTRACT_VERSION_TOO_OLD) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="ServerContractTooOldException" /> class.
        /// </summary>
        /// <param name="message">The message.</param>
        public ServerContractTooOldException(string message) : base(message) { }

        #region Serializable

        /// <summary>
        /// Initializes a new instance of the <see cref="ServerContractTooOldException" /> class.
        /// </summary>
        /// <param name="info">The object that holds the serialized object data.</param>
        /// <param name="context">An object that contains contextual information about the source or destination.</param>
        protected ServerContractTooOldException(SerializationInfo info, StreamingContext context) : base(info, context) { }

        #endregion
    }
}
