using System;
using System.Runtime.Serialization;
using ETrzbyServer.Authentication;
using ETrzbyServer.Properties;
using VALVIVEX.Tools.Exceptions;

namespace ETrzbyServer
{
    /// <summary>
    /// The caller is not allowed to reach a <see cref="SecurityTarget"/>; the message is shown to the user.
    /// </summary>
    [Serializable]
    public class UserSecurityException : UserException
    {
        public UserSecurityException(SecurityTarget target)
            : base(GetMessage(target))
        {
        }

        public UserSecurityException(string message, string helpParam)
            : base(message, helpParam)
        {
        }

        protected UserSecurityException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        private static string GetMessage(SecurityTarget target)
        {
            switch (target)
            {
                case SecurityTarget.SendTrzba: return Resources.NO_PERM_SEND_TRZBA;
                case SecurityTarget.ConfigureServer: return Resources.NO_PERM_CONFIG_SERVER;
                case SecurityTarget.LoadTrzbaRecords: return Resources.NO_PERM_LOAD_TRZBA_RECS;
                case SecurityTarget.LoadTrzbaRecordByGuid: return Resources.NO_PERM_LOAD_TRZBA_REC;
                case SecurityTarget.LoadTrzbaRecordsCount: return Resources.NO_PERM_LOAD_TRZBA_REC_COUNT;
                case SecurityTarget.DeleteTrzbaRecord: return Resources.NO_PERM_DELETE_TRZBA_REC;
                case SecurityTarget.ChangeTrzbaRecord: return Resources.NO_PERM_CHANGE_TRZBA_REC;
                case SecurityTarget.GetEarliestCertificateExpirationTime: return Resources.NO_PERM_GET_CERT_EXPIRATION_TIME;
                default: return Resources.ACCESS_DENIED;
            }
        }
    }
}
