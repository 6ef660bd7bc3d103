namespace ECommunicationFirebirdPersistor
{
    internal static class Constants
    {
        /// <summary>
        /// The connection string the host handed to Persistor.Initialize (kept by Connector); empty before that.
        /// </summary>
        public static string CONNECTION_STRING
        {
            get { return Connector.Connection != null ? Connector.Connection.ConnectionString : string.Empty; }
        }
    }
}
