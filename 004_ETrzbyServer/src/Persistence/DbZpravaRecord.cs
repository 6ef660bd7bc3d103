/*
 * Holds one sent message together with the parsed parts of its response, linked to a sales record
 * through `GUID_Trzba`. `Fill` reads the columns through `DB`. Response fields that may be missing
 * are nullable, so a message with no response keeps them null. `GetProcessingResult` maps the
 * stored result code to `ProcessingResultEnumType`, with `NoResponse` for null.
 */
using System;
using System.Data;
using System.Xml.Serialization;
using VALVIVEX.Tools.EET.BasicModels;

namespace ETrzbyServer.Persistence
{
    [Serializable, XmlRoot("DbZpravaRecord", Namespace = "", IsNullable = false)]
    public class DbZpravaRecord
    {
        public Guid uuid_zpravy { get; set; }
        public string Tag { get; set; }
        public Guid GUID_Trzba { get; set; }
        public DateTime dat_odesl { get; set; }
        public bool prvni_zaslani { get; set; }
        public string CertThumbprint { get; set; }
        public string Request { get; set; }
        public string Response { get; set; }
        public ProcessingResultEnumType RESP_type { get; set; }
        public string RESP_uuid_zpravy { get; set; }
        public DateTime? RESP_dat_prij { get; set; }
        public DateTime? RESP_dat_odmit { get; set; }
        public string RESP_pok { get; set; }
        public int? RESP_kod { get; set; }
        public string RESP_Chyba { get; set; }
        public bool? RESP_test { get; set; }
        public string RESP_ExceptionMessage { get; set; }

        /// <summary>
        /// Generates the message id up front, and `Fill` replaces it with the stored id.
        /// </summary>
        public DbZpravaRecord()
        {
            this.uuid_zpravy = Guid.NewGuid();
        }

        public void Fill(IDataRecord dr)
        {
            this.uuid_zpravy = DB.Get<Guid>(dr["uuid_zpravy"]);
            // `GUID_Trzba` is read from the `guid_trzba2` column, not from a column named after
            // the property.
            this.GUID_Trzba = DB.Get<Guid>(dr["guid_trzba2"]);
            this.dat_odesl = DB.Get<DateTime>(dr["dat_odesl"]);
            this.prvni_zaslani = DB.Get<bool>(dr["prvni_zaslani"]);
            this.CertThumbprint = DB.Get<string>(dr["certthumbprint"]);
            this.Request = DB.Get<string>(dr["request"]);
            this.Response = DB.Get<string>(dr["response"]);
            this.RESP_type = GetProcessingResult(dr["resp_type"]);
            this.RESP_uuid_zpravy = DB.Get<string>(dr["resp_uuid_zpravy"]);
            this.RESP_dat_prij = DB.GetNullable<DateTime>(dr["resp_dat_prij"]);
            this.RESP_dat_odmit = DB.GetNullable<DateTime>(dr["resp_dat_odmit"]);
            // `RESP_pok` reads `resp_fik` when `resp_pok` is absent from the result set.
            this.RESP_pok = dr.GetWithFallback<string>("resp_pok", "resp_fik");
            this.RESP_kod = DB.GetNullable<int>(dr["resp_kod"]);
            this.RESP_Chyba = DB.Get<string>(dr["resp_chyba"]);
            this.RESP_test = DB.GetNullable<bool>(dr["resp_test"]);
            this.RESP_ExceptionMessage = DB.Get<string>(dr["resp_exceptionmessage"]);
        }

        /// <summary>
        /// Null or DBNull yields `NoResponse`. Any other value is converted to int and cast to the
        /// enum, so a stored 2 becomes the member whose value is 2. A number that matches no member
        /// is still cast without error.
        /// </summary>
        private static ProcessingResultEnumType GetProcessingResult(object obj)
        {
            if (obj is null || obj is DBNull)
                return ProcessingResultEnumType.NoResponse;
            else
                return (ProcessingResultEnumType)DB.Get<int>(obj);
        }
    }
}
