/*
 * Caches web-service responses per request type in persistent storage. Each Find_ method checks
 * its arguments, builds a CacheFilter from record type, key and validity date, and passes it to
 * the generic Find. Each Save overload serializes a response into a CacheRecord with the same
 * type, key and date, plus who requested it and from where. Find turns the expiry settings (the
 * override or the server-wide ones) into an earliest acceptable creation time and returns the
 * newest matching record, deserialized, or null. Both paths throw when ServerContext.Persistor is
 * not set, and Find and Save must build identical keys for a lookup to hit.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;
using ECommunicationServer.Persistence;

namespace ECommunicationServer.Cache
{
	/// <summary>
	/// Provides caching functionality
	/// </summary>
	internal static class ResponseCache
	{
		/// <summary>
		/// Returns null on a miss, and settingsOverride may be null to use the server-wide expiry
		/// settings. Only the date part of kDatu enters the filter, so any time on the same date
		/// shares one entry.
		/// </summary>
		public static Services.StavPojisteniWebReference.stavPojisteniB2BOdpoved Find_stavPojisteniB2B
			(string cisloPojistence, DateTime kDatu, Configuration.ServerSettings settingsOverride)
		{
			if (string.IsNullOrEmpty(cisloPojistence))
				throw new ArgumentNullException("cisloPojistence");

			// Both the uninitialized DateTime and the OLE Automation zero date count as missing
			// and are reported as ArgumentNullException.
			if (kDatu == default(DateTime) || kDatu == DateTime.FromOADate(0))
				throw new ArgumentNullException("kDatu");

			return Find<Services.StavPojisteniWebReference.stavPojisteniB2BOdpoved>
				(new CacheFilter() { Type = RecordType.stavPojisteniB2B, Key = cisloPojistence, ValidityDate = kDatu.Date }, settingsOverride);
		}

		public static void Save(Services.StavPojisteniWebReference.stavPojisteniB2BOdpoved response,
			string cisloPojistence, DateTime kDatu, string employee, string user, string computerName, string gwUser)
		{
			if (response == null)
				throw new ArgumentNullException("response");

			if (string.IsNullOrEmpty(cisloPojistence))
				throw new ArgumentNullException("cisloPojistence");

			if (kDatu == default(DateTime) || kDatu == DateTime.FromOADate(0))
				throw new ArgumentNullException("kDatu");

			IEKontrolPersistor persistor = ServerContext.Persistor;
			if (persistor == null)
				throw new InvalidOperationException("Cache cannnot work because Persistor is null");

			// These bytes are what Find later deserializes, so the response type saved here must
			// match the type parameter Find uses for the same RecordType.
			byte[] data = ResponseSerializer.SerializeResponse(response);

			CacheRecord record = new CacheRecord();
			record.Type = RecordType.stavPojisteniB2B;
			record.Key = cisloPojistence;
			// Date only, to match the filter built by Find_stavPojisteniB2B.
			record.ValidityDate = kDatu.Date;
			// Local time, the same clock GetMinCreated measures against, so the record drops out
			// of Find's results once Created falls before the computed minimum.
			record.Created = DateTime.Now;
			record.Data = data;
			record.Employee = employee;
			record.User = user;
			record.Computer = computerName;
			record.GwUser = gwUser;

			persistor.SaveCacheRecord(record);
		}
		public static Services.StavSmlouvyWebReference.stavSmlouvyICPICPPB2BOdpoved Find_stavSmlouvyICPICPPB2B
			(string icp, DateTime kDatu, Configuration.ServerSettings settingsOverride)
		{
			if (string.IsNullOrEmpty(icp))
				throw new ArgumentNullException("icp");

			if (kDatu == default(DateTime) || kDatu == DateTime.FromOADate(0))
				throw new ArgumentNullException("kDatu");

			return Find<Services.StavSmlouvyWebReference.stavSmlouvyICPICPPB2BOdpoved>
				(new CacheFilter() { Type = RecordType.stavSmlouvyICPICPPB2B, Key = icp, ValidityDate = kDatu.Date }, settingsOverride);
		}

		public static void Save(Services.StavSmlouvyWebReference.stavSmlouvyICPICPPB2BOdpoved response,
			string icp, DateTime kDatu, string employee, string user, string computerName, string gwUser)
		{
			if (response == null)
				throw new ArgumentNullException("response");

			if (string.IsNullOrEmpty(icp))
				throw new ArgumentNullException("icp");

			if (kDatu == default(DateTime) || kDatu == DateTime.FromOADate(0))
				throw new ArgumentNullException("kDatu");

			IEKontrolPersistor persistor = ServerContext.Persistor;
			if (persistor == null)
				throw new InvalidOperationException("Cache cannnot work because Persistor is null");

			byte[] data = ResponseSerializer.SerializeResponse(response);

			CacheRecord record = new CacheRecord();
			record.Type = RecordType.stavSmlouvyICPICPPB2B;
			record.Key = icp;
			record.ValidityDate = kDatu.Date;
			record.Created = DateTime.Now;
			record.Data = data;
			record.Employee = employee;
			record.User = user;
			record.Computer = computerName;
			record.GwUser = gwUser;

			persistor.SaveCacheRecord(record);
		}

		public static Services.InfoRegPojKeKapitaciWebReference.kapitacniRegistraceResponse Find_InfoRegPojKeKapitaciB2B(string cisloPojistence, DateTime kDatu, Configuration.ServerSettings settingsOverride)
		{
			if (string.IsNullOrEmpty(cisloPojistence))
				throw new ArgumentNullException("cisloPojistence");

			if (kDatu == default(DateTime) || kDatu == DateTime.FromOADate(0))
				throw new ArgumentNullException("kDatu");

			return Find<Services.InfoRegPojKeKapitaciWebReference.kapitacniRegistraceResponse>
				(new CacheFilter() { Type = RecordType.InfoRegPojKeKapitaciB2B, Key = cisloPojistence, ValidityDate = kDatu.Date }, settingsOverride);
		}

		public static void Save(Services.InfoRegPojKeKapitaciWebReference.kapitacniRegistraceResponse response, string cisloPojistence, DateTime kDatu, string employee, string user, string computerName, string gwUser)
		{
			if (response == null)
				throw new ArgumentNullException("response");

			if (string.IsNullOrEmpty(cisloPojistence))
				throw new ArgumentNullException("cisloPojistence");

			if (kDatu == default(DateTime) || kDatu == DateTime.FromOADate(0))
				throw new ArgumentNullException("kDatu");

			IEKontrolPersistor persistor = ServerContext.Persistor;
			if (persistor == null)
				throw new InvalidOperationException("Cache cannnot work because Persistor is null");

			byte[] data = ResponseSerializer.SerializeResponse(response);

			CacheRecord record = new CacheRecord();
			record.Type = RecordType.InfoRegPojKeKapitaciB2B;
			record.Key = cisloPojistence;
			record.ValidityDate = kDatu.Date;
			record.Created = DateTime.Now;
			record.Data = data;
			record.Employee = employee;
			record.User = user;
			record.Computer = computerName;
			record.GwUser = gwUser;

			persistor.SaveCacheRecord(record);
		}

		/// <summary>
		/// The specialties take part in the key, so a different set is a separate cache entry; null
		/// and empty arrays give the same key as the bare insurance number.
		/// </summary>
		public static Services.RegistracePojistenceWebReference.registracePojistenceResponse Find_RegistracePojistencePZSB2B(string cisloPojistence,
			Services.RegistracePojistenceWebReference.registracePojistenceTypKodOdbornosti[] odbornosti, DateTime kDatu, Configuration.ServerSettings settingsOverride)
		{
			if (string.IsNullOrEmpty(cisloPojistence))
				throw new ArgumentNullException("cisloPojistence");

			if (kDatu == default(DateTime) || kDatu == DateTime.FromOADate(0))
				throw new ArgumentNullException("kDatu");

			return Find<Services.RegistracePojistenceWebReference.registracePojistenceResponse>
				(new CacheFilter() { Type = RecordType.RegistracePojistencePZSB2B, Key = CreateRegistracePojistencePZSB2BKey(cisloPojistence, odbornosti), ValidityDate = kDatu.Date }, settingsOverride);
		}

		public static void Save(Services.RegistracePojistenceWebReference.registracePojistenceResponse response, string cisloPojistence,
			Services.RegistracePojistenceWebReference.registracePojistenceTypKodOdbornosti[] odbornosti, DateTime kDatu,
			string employee, string user, string computerName, string gwUser)
		{
			if (response == null)
				throw new ArgumentNullException("response");

			if (string.IsNullOrEmpty(cisloPojistence))
				throw new ArgumentNullException("cisloPojistence");

			if (kDatu == default(DateTime) || kDatu == DateTime.FromOADate(0))
				throw new ArgumentNullException("kDatu");

			IEKontrolPersistor persistor = ServerContext.Persistor;
			if (persistor == null)
				throw new InvalidOperationException("Cache cannnot work because Persistor is null");

			byte[] data = ResponseSerializer.SerializeResponse(response);

			CacheRecord record = new CacheRecord();
			record.Type = RecordType.RegistracePojistencePZSB2B;
			// Must come from the same helper as in Find_RegistracePojistencePZSB2B, or saved
			// records would never match a lookup.
			record.Key = CreateRegistracePojistencePZSB2BKey(cisloPojistence, odbornosti);
			record.ValidityDate = kDatu.Date;
			record.Created = DateTime.Now;
			record.Data = data;
			record.Employee = employee;
			record.User = user;
			record.Computer = computerName;
			record.GwUser = gwUser;

			persistor.SaveCacheRecord(record);
		}

		/// <summary>
		/// Builds number|spec|spec with specialties sorted ordinally, so input order does not
		/// matter: number 123 with specialties named B and A gives 123|A|B either way. Duplicates
		/// are kept, so [A, A] differs from [A].
		/// </summary>
		private static string CreateRegistracePojistencePZSB2BKey(string cisloPojistence,
			Services.RegistracePojistenceWebReference.registracePojistenceTypKodOdbornosti[] odbornosti)
		{
			string s = cisloPojistence;

			if (odbornosti != null && odbornosti.Length != 0)
			{
				string[] specs = Array.ConvertAll(odbornosti, (OD) => ToString(OD));
				Array.Sort(specs, StringComparer.Ordinal);

				foreach (string spec in specs)
					s += "|" + spec;
			}

			return s;
		}

		/// <summary>
		/// Uses the name from the value's XmlEnumAttribute when one is declared and otherwise the
		/// C# member name, so keys carry the XML form.
		/// </summary>
		private static string ToString(Services.RegistracePojistenceWebReference.registracePojistenceTypKodOdbornosti odbornost)
		{
			string s = odbornost.ToString();

			// For an undefined value ToString yields a number, GetMember finds nothing, and that
			// numeric string is returned unchanged.
			MemberInfo mi = typeof(Services.RegistracePojistenceWebReference.registracePojistenceTypKodOdbornosti).GetMember(s).FirstOrDefault();
			if (mi != null)
			{
				XmlEnumAttribute xea = mi.GetCustomAttributes(false).OfType<XmlEnumAttribute>().FirstOrDefault();
				if (xea != null)
					return xea.Name;
			}

			return s;
		}

		/// <summary>
		/// There is no date parameter: Find and Save both use today's date as ValidityDate, so a
		/// lookup on a later day carries a different ValidityDate than a record saved earlier.
		/// </summary>
		public static Services.OvereniPoskytnutePeceWebReference.overeniPoskytnutePeceOdpovedTyp Find_OvereniPoskytnutePeceB2B(
			string cisloPojistence, string[] kodyPece, string lokalizace, Configuration.ServerSettings settingsOverride)
		{
			if (string.IsNullOrEmpty(cisloPojistence))
				throw new ArgumentNullException("cisloPojistence");

			// An empty array is rejected as well as null, both reported as ArgumentNullException.
			if (kodyPece == null || kodyPece.Length < 1)
				throw new ArgumentNullException("kodyPece");

			return Find<Services.OvereniPoskytnutePeceWebReference.overeniPoskytnutePeceOdpovedTyp>
				(new CacheFilter()
				{
					Type = RecordType.OvereniPoskytnutePeceB2B,
					Key = CreateOvereniPoskytnutePeceB2BKey(cisloPojistence, kodyPece, lokalizace),
					ValidityDate = DateTime.Now.Date
				}, settingsOverride);
		}

		public static void Save(Services.OvereniPoskytnutePeceWebReference.overeniPoskytnutePeceOdpovedTyp response,
			string cisloPojistence, string[] kodyPece, string lokalizace, string employee, string user, string computerName, string gwUser)
		{
			if (response == null)
				throw new ArgumentNullException("response");

			if (string.IsNullOrEmpty(cisloPojistence))
				throw new ArgumentNullException("cisloPojistence");

			if (kodyPece == null || kodyPece.Length < 1)
				throw new ArgumentNullException("kodyPece");

			IEKontrolPersistor persistor = ServerContext.Persistor;
			if (persistor == null)
				throw new InvalidOperationException("Cache cannnot work because Persistor is null");

			byte[] data = ResponseSerializer.SerializeResponse(response);

			CacheRecord record = new CacheRecord();
			record.Type = RecordType.OvereniPoskytnutePeceB2B;
			record.Key = CreateOvereniPoskytnutePeceB2BKey(cisloPojistence, kodyPece, lokalizace);
			record.ValidityDate = DateTime.Now.Date;
			record.Created = DateTime.Now;
			record.Data = data;
			record.Employee = employee;
			record.User = user;
			record.Computer = computerName;
			record.GwUser = gwUser;

			persistor.SaveCacheRecord(record);
		}

		/// <summary>
		/// Joins the sorted care codes with commas and appends the location only when present. For
		/// example, 123 with [9, 10] and L gives 123|10,9|L, because ordinal sorting puts 10 before
		/// 9; without a location the key is 123|10,9. A null and an empty lokalizace give the same
		/// key.
		/// </summary>
		private static string CreateOvereniPoskytnutePeceB2BKey(string cisloPojistence, string[] kodyPece, string lokalizace)
		{
			string s = cisloPojistence + "|" + string.Join(",", kodyPece.OrderBy((x) => x, StringComparer.Ordinal));
			if (!string.IsNullOrEmpty(lokalizace))
				s = s + "|" + lokalizace;
			return s;
		}

		/// <summary>
		/// Shared lookup behind every Find_ method. RESP must be a class, so default(RESP) is null
		/// and a miss returns null rather than an empty object.
		/// </summary>
		private static RESP Find<RESP>(CacheFilter filter, Configuration.ServerSettings settingsOverride) where RESP : class, new()
		{
			if (filter == null)
				throw new ArgumentNullException("filter");

			Configuration.ServerSettings settings = settingsOverride ?? ServerContext.ServerSettings;

			IEKontrolPersistor persistor = ServerContext.Persistor;
			if (persistor == null)
				throw new InvalidOperationException("Cache cannnot work because Persistor is null");

			RESP response = default(RESP);

			// Overwrites MinCreated on the caller's filter before querying.
			filter.MinCreated = GetMinCreated(settings.CacheExpiration, settings.CacheExpirationUnits);
			CacheRecord[] records = persistor.LoadCacheRecords(filter);
			if (records.Length > 0)
			{
				// When several records match, sorting by Created descending puts the newest first,
				// and only that one is deserialized.
				if (records.Length > 1)
					Array.Sort(records, (x, y) => y.Created.CompareTo(x.Created));

				response = ResponseSerializer.DeserializeResponse<RESP>(records[0].Data);
			}

			return response;
		}

		/// <summary>
		/// Converts the expiry settings into the oldest acceptable Created time. Hours and Minutes
		/// count back from now, so 2 hours at 14:30 gives 12:30. Calendar units count whole periods
		/// including the current one: 1 day gives midnight today, 3 days midnight two days ago, 1
		/// year January 1 of this year, and 2 years January 1 of last year.
		/// </summary>
		private static DateTime GetMinCreated(int cacheExpiration, Configuration.TimeUnits timeUnits)
		{
			DateTime now = DateTime.Now;
			switch (timeUnits)
			{
				case Configuration.TimeUnits.Hours: return now.AddHours(0 - cacheExpiration);
				case Configuration.TimeUnits.Minutes: return now.AddMinutes(0 - cacheExpiration);
				case Configuration.TimeUnits.CalendaryDays: return now.Date.AddDays(1 - cacheExpiration);
				case Configuration.TimeUnits.CalendaryYears: return new DateTime(now.Date.Year - cacheExpiration + 1, 1, 1);
				// Any other unit throws, so a misconfigured unit makes every Find fail.
				default: throw new InvalidEnumArgumentException(string.Format("Invalid or not implemented value '{0}' of CacheExpirationTimeUnits", timeUnits));
			}
		}
	}
}
