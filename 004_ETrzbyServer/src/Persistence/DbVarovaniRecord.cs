/*
 * Holds one warning tied to a message through `uuid_zpravy`, with its code and text, loaded from a
 * data record.
 */
using System;
using System.Data;
using System.Xml.Serialization;

namespace ETrzbyServer.Persistence
{
	[Serializable, XmlRoot("DbVarovaniRecord", Namespace = "", IsNullable = false)]
	public class DbVarovaniRecord
	{
		public Guid GUID { get; set; }
		public string Tag { get; set; }
		public Guid uuid_zpravy { get; set; }
		public int kod_varov { get; set; }
		public string Varovani { get; set; }



		public DbVarovaniRecord()
		{
			this.GUID = Guid.NewGuid();
		}



		/// <summary>
		/// Replaces the constructor's generated GUID with the stored one and leaves `Tag`
		/// unchanged.
		/// </summary>
		public void Fill(IDataRecord dr)
		{
			this.GUID = DB.Get<Guid>(dr["guid"]);
			this.uuid_zpravy = DB.Get<Guid>(dr["uuid_zpravy"]);
			this.kod_varov = DB.Get<int>(dr["kod_varov"]);
			this.Varovani = DB.Get<string>(dr["varovani"]);
		}
	}
}
