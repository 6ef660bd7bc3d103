/*
 * Holds one sales record and loads it from a data record whose column set can differ: some fields
 * come from whichever of two column names is present, and one is optional. `Fill` delegates
 * conversion to `DB`. The XML attributes let the object be serialized with `XmlSerializer`.
 */
using System;
using System.Data;
using System.Xml.Serialization;

namespace ETrzbyServer.Persistence
{
	[Serializable, XmlRoot("DbTrzbaRecord", Namespace = "", IsNullable = false)]
	public class DbTrzbaRecord
	{
		public Guid GUID { get; set; }
		public string Tag { get; set; }

		public bool overeni { get; set; }
		public string eic_popl { get; set; }
		public string eic_poverujiciho { get; set; }
		public bool povereni_vice_popl { get; set; }
		public int id_jednotky { get; set; }
		public string id_pokl { get; set; }
		public string porad_cis { get; set; }
		public DateTime dat_trzby { get; set; }
		public decimal celk_trzba { get; set; }
		public decimal? urceno_cerp_zuct { get; set; }
		public decimal? cerp_zuct { get; set; }
		public string pok { get; set; }
		public DateTime? dat_prij { get; set; }
		public bool UseTestPortal { get; set; }



		/// <summary>
		/// A new record gets a fresh GUID so it has an identity before it is stored. `Fill`
		/// overwrites it with the stored value.
		/// </summary>
		public DbTrzbaRecord()
		{
			this.GUID = Guid.NewGuid();
		}



		/// <summary>
		/// Fills every property except `Tag`, which keeps whatever value it already had.
		/// `eic_popl`, `eic_poverujiciho`, `id_jednotky` and `pok` read the second named column
		/// when the first is absent. The fallback column is read through the record's name indexer
		/// without a prior lookup. `urceno_cerp_zuct`, `cerp_zuct` and `dat_prij` become null on
		/// DBNull, while the other value-type columns must hold values.
		/// </summary>
		public void Fill(IDataRecord rdr)
		{
			this.GUID = DB.Get<Guid>(rdr["GUID"]);
			this.overeni = DB.Get<bool>(rdr["overeni"]);
			this.eic_popl = rdr.GetWithFallback<string>("eic_popl", "dic_popl");
			this.eic_poverujiciho = rdr.GetWithFallback<string>("eic_poverujiciho", "dic_poverujiciho");
			// `povereni_vice_popl` is optional: when the result set lacks the column, the flag is
			// set to false instead of failing.
			int ordinal = DB.TryGetOrdinal(rdr, "povereni_vice_popl");
			if (ordinal >= 0)
			{
				this.povereni_vice_popl = DB.Get<bool>(rdr[ordinal]);
			}
			else
			{
				this.povereni_vice_popl = false;
			}
			this.id_jednotky = rdr.GetWithFallback<int>("id_jednotky", "id_provoz");
			this.id_pokl = DB.Get<string>(rdr["id_pokl"]);
			this.porad_cis = DB.Get<string>(rdr["porad_cis"]);
			this.dat_trzby = DB.Get<DateTime>(rdr["dat_trzby"]);
			this.celk_trzba = DB.Get<decimal>(rdr["celk_trzba"]);
			this.urceno_cerp_zuct = DB.GetNullable<decimal>(rdr["urceno_cerp_zuct"]);
			this.cerp_zuct = DB.GetNullable<decimal>(rdr["cerp_zuct"]);
			this.pok = rdr.GetWithFallback<string>("pok", "fik");
			this.dat_prij = DB.GetNullable<DateTime>(rdr["dat_prij"]);
			this.UseTestPortal = DB.Get<bool>(rdr["UseTestPortal"]);
			this.Created = DB.Get<DateTime>(rdr["Created"]);
			this.Closed = DB.Get<bool>(rdr["Closed"]);
			this.Suspended = DB.Get<bool>(rdr["Suspended"]);
			this.AuthUser = DB.Get<string>(rdr["AuthUser"]);
			this.ClientMachineName = DB.Get<string>(rdr["ClientMachineName"]);
		}

		public DateTime Created { get; set; }
		public bool Closed { get; set; }
		public bool Suspended { get; set; }
		public string AuthUser { get; set; }
		public string ClientMachineName { get; set; }
	}
}
