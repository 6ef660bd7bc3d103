namespace raldezo.Jalralix
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.DirectoryServices;
    using System.DirectoryServices.AccountManagement;
    using System.Linq;
    using System.Security.Principal;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// Rozpoznávač přístupových práv uživatele na základe dotazu do aktivního adresáře
    /// </summary>
    internal class UserAdInfoResolver
    {
        /// <summary>
        /// Jméno atributu s rozlišujícím jménem objektu
        /// </summary>
        private const string ADTTR_DISTINGUISHEDNAME = "distinguishedname";

        /// <summary>
        /// Jméno atributu s křestním jménem uživatele
        /// </summary>
        private const string ADTTR_GIVENNAME = "givenname";

        /// <summary>
        /// Jméno atributu s email adresou uživatele
        /// </summary>
        private const string ADTTR_MAIL = "mail";

        /// <summary>
        /// Jméno atributu s kolekcí jmen distribučních skupin, do kterých uživatel náleži
        /// </summary>
        private const string ADTTR_MEMBEROF = "memberof";

        /// <summary>
        /// Jméno atributu s Consistency GUID uživatele (è-recept 2.2.1)
        /// </summary>
        private const string ADTTR_MS_DSCONSISTENCYGUID = "mS-DS-ConsistencyGuid";

        /// <summary>
        /// Jméno atributu s celým jménem uživatele
        /// </summary>
        private const string ADTTR_NAME = "name";

        /// <summary>
        /// Jméno atributu s globálním unikátním identifikátorem uživatele
        /// </summary>
        private const string ADTTR_OBJECTGUID = "objectguid";

        /// <summary>
        /// Jméno atributu s příjmením uživatele
        /// </summary>
        private const string ADTTR_SN = "sn";

        /// <summary>
        /// Přepínač pro protokolování ad UserAdInfoResolver
        /// </summary>
        private static BooleanSwitch ssIntf = new BooleanSwitch(typeof(UserAdInfoResolver).Name.ToLowerInvariant(), $"Protokoluje rozhranni {typeof(UserAdInfoResolver)}", "1");

        /// <summary>
        /// Prefix jména distribuční skupiny v aktivním adresáři
        /// </summary>
        private const string LDAP_GROUP_PREFIX = "PCDOKTOR";

        /// <summary>
        /// Jméno LDAP serveru, na kterém lze aktivní adresář dotazovat
        /// </summary>
        private string server;

        private CancellationTokenSource cts = new CancellationTokenSource();

        /// <summary>
        /// Konstruktor
        /// </summary>
        public UserAdInfoResolver()
        {
            Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|+UserAdInfoResolver|{DateTime.Now.ToString("o")}");

            Task.Factory.StartNew(
                () =>
                {
                    for (int i = 0; i < 10; i++)
                    {
                        if (!cts.Token.IsCancellationRequested)
                        {
                            try
                            {
                                Trace.WriteLineIf(ssIntf.Enabled,
                                            $"[{ssIntf.DisplayName}]|UserAdInfoResolver.THREAD.GetDC|{DateTime.Now.ToString("o")}");
                                server = GetDC();
                                Trace.WriteLineIf(ssIntf.Enabled,
                                            $"[{ssIntf.DisplayName}]|UserAdInfoResolver.THREAD.server|{DateTime.Now.ToString("o")}|{server}");
                                break;
                            }
                            catch (Exception e)
                            {
                                Trace.WriteLine(e.ToString());
                            }

                            cts.Token.WaitHandle.WaitOne(300);
                        }
                    }

                    Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|UserAdInfoResolver.THREAD.FINIST|{DateTime.Now.ToString("o")}|{server}");
                }, cts.Token);

            Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|-UserAdInfoResolver|{DateTime.Now.ToString("o")}");
        }

        /// <summary>
        /// Základní metoda, která se postará o přihlášení uživatele a získá informace atributů z AD
        /// </summary>
        /// <returns>Informace o přihlášeném uživateli</returns>
        public static UserAdInfo LoginAgainstServer()
        {
            Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|+LoginAgainstServer|{DateTime.Now.ToString("o")}");

            UserAdInfo adInfo = null;
            try
            {
                string accountName = GetUserName(out var userDomain);
                adInfo = LoolupUserAdInfo(accountName, userDomain);
            }
            finally
            {
                Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|-LoginAgainstServer|{DateTime.Now.ToString("o")}|{adInfo}");
            }

            return adInfo;
        }

        /// <summary>
        /// Rozparsuje celé jméno uživatele ve formátu skupina|cizí odkaz na uživatele na název skupiny (domény) a jméno uživatele
        /// </summary>
        /// <param name="fullUserName">Celé jméno uživatele</param>
        /// <param name="userDomain">Název domény, do které uživatel náleží</param>
        /// <param name="accountName">Jméno uživatelského účtu</param>
        public static void ParseFullUserName(string fullUserName, out string userDomain, out string accountName)
        {
            var primaryMatch = Regex.Match(fullUserName, @"^(?<DOMAIN>.*)\\(?<USER>.*)$", RegexOptions.Singleline);
            var secondaryMatch = Regex.Match(fullUserName, @"^(?<USER>.*)@(?<DOMAIN>.*)$", RegexOptions.Singleline);

            var match = primaryMatch.Success
                    ? primaryMatch
                    : (secondaryMatch.Success
                        ? secondaryMatch
                        : null);

            if (match != null)
            {
                userDomain = match.Groups["DOMAIN"].Value;
                var user = match.Groups["USER"].Value;
                accountName = user;
            }
            else
            {
                userDomain = null;
                accountName = null;
            }
        }

        /// <summary>
        /// Provede přihlášení uživatele
        /// </summary>
        /// <returns>Výsledek dotazu na LDAP server</returns>
        public UserAdInfo Login()
        {
            Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|+Login|{DateTime.Now.ToString("o")}|{server}");

            UserAdInfo adInfo = null;
            try
            {
                adInfo = LoginAgainstServer();
            }
            finally
            {
                Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|-Login|{DateTime.Now.ToString("o")}|{server}|{adInfo}");
            }

            return adInfo;
        }

        /// <summary>
        /// Metoda, která na základě parametru groups sestaví řetězec filtru, který lze poskytnout DirectorySearcher filter property
        /// </summary>
        /// <param name="groups">Seznam skupin, do kterých uživatel náleží</param>
        /// <returns>Filtr pro dotaz na LDAP server</returns>
        private static string BuildGroupFilter(string[] groups)
        {
            var filteredGroups = groups.Where(group => group.Contains(LDAP_GROUP_PREFIX)).ToArray();
            var filter = MakeGroupFilter(filteredGroups[0]);
            for (int i = 1; i < filteredGroups.Length; i++)
            {
                filter = ReduceGroupFilter(filteredGroups[i], filter);
            }

            return filter;
        }

        /// <summary>
        /// Metoda, která vypíše obsah adsSearchResult do ladícího protokolu (tracelog)
        /// </summary>
        /// <param name="adsSearchResult">Výsledek dotazu na LDAP server</param>
        private static void DumpAdResult(SearchResult adsSearchResult)
        {
            foreach (System.Collections.DictionaryEntry propertyEntry in adsSearchResult.Properties)
            {
                if (propertyEntry.Value is ResultPropertyValueCollection propertyCollection)
                {
                    object[] array = new object[propertyCollection.Count];
                    propertyCollection.CopyTo(array, 0);

                    var values = array.Select(it => it is byte[] ? Convert.ToBase64String((byte[])it) : it).ToArray();

                    Trace.WriteLine(string.Format("P|{0}|{1}", propertyEntry.Key, string.Join(",", values)));
                }
            }
        }

        /// <summary>
        /// Metoda, která zjistí jméno připojeného serveru domény
        /// </summary>
        /// <returns>Jméno LDAP serveru</returns>
        private static string GetDC()
        {
            using var context = new PrincipalContext(ContextType.Domain);

            // Vrací jméno připojeného serveru domény
            return context.ConnectedServer;
        }

        /// <summary>
        /// Metoda, která z výsledku dotazu na LDAP server získá hodnoty atributu
        /// </summary>
        /// <typeparam name="T">Očekávaný datový typ získené hodnoty atributu</typeparam>
        /// <param name="adsSearchResult">Výsledek dotazu na LDAP server</param>
        /// <param name="propertyName">Jméno získávaného atributu</param>
        /// <returns>Pole persistovaných hodnot určitého datového typu T, které reprezentuje atribut</returns>
        private static T[] GetPropertyValues<T>(SearchResult adsSearchResult, string propertyName)
        {
            var property = adsSearchResult.Properties[propertyName];
            if (property != null)
            {
                var queue = new Queue<T>();
                foreach (var value in property)
                {
                    if (value != null && value is T valueT)
                    {
                        queue.Enqueue(valueT);
                    }
                }

                return queue.ToArray();
            }

            return new T[0];
        }

        /// <summary>
        /// Metoda, která z výsledku dotazu na LDAP server získá první hodnotu atributu
        /// </summary>
        /// <typeparam name="T">Očekávaný datový typ získané hodnoty atributu</typeparam>
        /// <param name="adsSearchResult">Výsledek LDAP dotazu</param>
        /// <param name="propertyName">Jméno získávaného atributu</param>
        /// <returns>Datový typ T, který reprezentuje atribut</returns>
        private static T GetPropertyValueSingle<T>(SearchResult adsSearchResult, string propertyName)
        {
            var property = adsSearchResult.Properties[propertyName];
            if (property != null && property.Count == 1)
            {
                if (property[0] is T itemSingle)
                {
                    return itemSingle;
                }
            }

            return default(T);
        }

        /// <summary>
        /// Metoda, která zjistí uživatelské jméno uživatele
        /// </summary>
        /// <param name="userDomain">Název domény uživatele</param>
        /// <returns>Jméno uživatele</returns>
        private static string GetUserName(out string userDomain)
        {
            string accountName = null;
            userDomain = null;

            var currentIdentity = WindowsIdentity.GetCurrent();
            if (currentIdentity != null)
            {
                var fullUserName = currentIdentity.Name;
                Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|fullUserName|{DateTime.Now.ToString("o")}|{fullUserName}");

                ParseFullUserName(fullUserName, out userDomain, out accountName);
            }

            return accountName;
        }

        /// <summary>
        /// Metoda, která se stará o sestavení dat uživatele
        /// </summary>
        /// <param name="accountName">Jméno uživatele</param>
        /// <param name="userDomain">Doména uživatele</param>
        /// <returns>Úplné informace o přihlášeném uživateli</returns>
        private static UserAdInfo LoolupUserAdInfo(string accountName, string userDomain)
        {
            Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|+LoolupUserAdInfo|{DateTime.Now.ToString("o")}|{accountName}|{userDomain}");

            var adInfo = new UserAdInfo();
            try
            {
                if (!string.IsNullOrWhiteSpace(accountName))
                {
                    var ldapUrl = "LDAP://" + userDomain;
                    Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|ldapUrl|{DateTime.Now.ToString("o")}|{ldapUrl}");

                    using var entry = new DirectoryEntry(ldapUrl);
                    if (entry != null)
                    {
                        Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|entry found|{DateTime.Now.ToString("o")}|{ldapUrl}");

                        using var searcher = new DirectorySearcher(entry);
                        try
                        {
                            adInfo = SearchUserInfo(accountName, searcher, out var groups);
                            if (adInfo != null && groups != null)
                            {
                                adInfo.Groups = SearchGroupIds(searcher, groups);
                            }
                        }
                        catch (DirectoryServicesCOMException comException)
                        {
                            if (comException.ExtendedError == -2146893044)
                            {
                                Trace.WriteLineIf(ssIntf.Enabled,
                                          $"[{ssIntf.DisplayName}]|Failed to authenticate|{DateTime.Now.ToString("o")}");
                            }
                            else
                            {
                                throw;
                            }
                        }
                    }
                    else
                    {
                        Trace.WriteLineIf(ssIntf.Enabled,
                                  $"[{ssIntf.DisplayName}]|entry NOT found|{DateTime.Now.ToString("o")}");
                    }
                }
            }
            finally
            {
                Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|-LoolupUserAdInfo|{DateTime.Now.ToString("o")}|{accountName}|{userDomain}|{adInfo}");
            }

            return adInfo;
        }

        /// <summary>
        /// Metoda, která vytvoří filtr pro jednu skupinu ve formátu pro DirectorySearcher filter property
        /// </summary>
        /// <param name="group">Jméno skupiny</param>
        /// <returns>Filtr pro dotaz na LDAP server</returns>
        private static string MakeGroupFilter(string group)
        {
            return string.Format("(distinguishedName={0})", EscapeFilterValue(group));
        }

        /// <summary>
        /// Metoda, která ošetří speciální znaky hodnoty vkládané do LDAP filtru
        /// </summary>
        /// <param name="value">Hodnota vkládaná do filtru</param>
        /// <returns>Ošetřená hodnota</returns>
        private static string EscapeFilterValue(string value)
        {
            if (value == null)
            {
                return null;
            }

            var builder = new StringBuilder();
            foreach (var ch in value)
            {
                switch (ch)
                {
                    case '\\':
                        builder.Append(@"\5c");
                        break;
                    case '*':
                        builder.Append(@"\2a");
                        break;
                    case '(':
                        builder.Append(@"\28");
                        break;
                    case ')':
                        builder.Append(@"\29");
                        break;
                    case '\0':
                        builder.Append(@"\00");
                        break;
                    default:
                        builder.Append(ch);
                        break;
                }
            }

            return builder.ToString();
        }

        /// <summary>
        /// Metoda, která redukuje řetězec filtru o další skupinu ve formátu pro DirectorySearcher filter property
        /// </summary>
        /// <param name="group">Jméno skupiny</param>
        /// <param name="filter">Dosavadní filtr pro dotaz na LDAP server</param>
        /// <returns>Filtr pro dotaz na LDAP server</returns>
        private static string ReduceGroupFilter(string group, string filter)
        {
            return string.Format("(|{0}{1})", MakeGroupFilter(group), filter);
        }

        /// <summary>
        /// Metoda, která se dotazuje LDAP serveru a získá informace o distribučních skupinách, do kterých uživatel náleží
        /// </summary>
        /// <param name="searcher">LDAP hledač</param>
        /// <param name="groups">Jména distribučních skupin, do kterých uživatel náleží</param>
        /// <returns>Metainformace o distribučních skupinách</returns>
        private static GroupAdInfo[] SearchGroupIds(DirectorySearcher searcher, string[] groups)
        {
            var queue = new Queue<GroupAdInfo>();

            if (groups.Any(group => group.Contains(LDAP_GROUP_PREFIX)))
            {
                var filter = BuildGroupFilter(groups);
                searcher.Filter = filter;
                searcher.PropertiesToLoad.Clear();
                searcher.PropertiesToLoad.Add(ADTTR_OBJECTGUID);
                searcher.PropertiesToLoad.Add(ADTTR_DISTINGUISHEDNAME);

                try
                {
                    Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|Finding adsSearchResult|{DateTime.Now.ToString("o")}");
                    using var adsSearchResult = searcher.FindAll();
                    if (adsSearchResult != null)
                    {
                        Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|adsSearchResult found|{DateTime.Now.ToString("o")}");
                        foreach (SearchResult r in adsSearchResult)
                        {
                            var distinguishedName = GetPropertyValueSingle<string>(r, ADTTR_DISTINGUISHEDNAME);
                            var objectGuid = GetPropertyValueSingle<byte[]>(r, ADTTR_OBJECTGUID);

                            if (!string.IsNullOrWhiteSpace(distinguishedName)
                            && objectGuid != null)
                            {
                                queue.Enqueue(new GroupAdInfo(distinguishedName, new Guid(objectGuid)));
                            }
                        }
                    }
                    else
                    {
                        Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|adsSearchResult NOT found|{DateTime.Now.ToString("o")}");
                    }
                }
                catch (DirectoryServicesCOMException comException)
                {
                    if (comException.ExtendedError == -2146893044)
                    {
                        Trace.WriteLineIf(ssIntf.Enabled,
                                  $"[{ssIntf.DisplayName}]|Failed to authenticate|{DateTime.Now.ToString("o")}");
                    }
                    else
                    {
                        throw;
                    }
                }
            }

            return queue.ToArray();
        }

        /// <summary>
        /// Metoda, která zjistí kompletní informace o uživateli a získá mu jméno distribučních skupin, do kterých náleží
        /// </summary>
        /// <param name="accountName">Jméno uživatele</param>
        /// <param name="searcher">LDAP hledač</param>
        /// <param name="groupNames">Kolekce jmen skupin, do kterých uživatel náleží</param>
        /// <returns>Metainformace o uživateli</returns>
        private static UserAdInfo SearchUserInfo(string accountName, DirectorySearcher searcher, out string[] groupNames)
        {
            groupNames = null;
            UserAdInfo adInfo = null;

            var filter = string.Format("(&(objectCategory=user)(sAMAccountName={0}))", EscapeFilterValue(accountName));
            searcher.Filter = filter;
            searcher.PropertiesToLoad.Clear();
            searcher.PropertiesToLoad.Add(ADTTR_OBJECTGUID);
            searcher.PropertiesToLoad.Add(ADTTR_GIVENNAME);
            searcher.PropertiesToLoad.Add(ADTTR_SN);
            searcher.PropertiesToLoad.Add(ADTTR_NAME);
            searcher.PropertiesToLoad.Add(ADTTR_MAIL);
            searcher.PropertiesToLoad.Add(ADTTR_MEMBEROF);
            searcher.PropertiesToLoad.Add(ADTTR_MS_DSCONSISTENCYGUID);

            Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|Finding adsSearchResult|{DateTime.Now.ToString("o")}");
            var adsSearchResult = searcher.FindOne();
            if (adsSearchResult != null)
            {
                adInfo = new UserAdInfo();

                Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|adsSearchResult found|{DateTime.Now.ToString("o")}");
                DumpAdResult(adsSearchResult);

                // Nastavení jednotlivých vlastností UserAdInfo
                var objectGuid = GetPropertyValueSingle<byte[]>(adsSearchResult, ADTTR_OBJECTGUID);
                adInfo.Guid = new Guid(objectGuid);

                var msDsConsistencyGuid = GetPropertyValueSingle<byte[]>(adsSearchResult, ADTTR_MS_DSCONSISTENCYGUID);
                if (msDsConsistencyGuid != null && msDsConsistencyGuid.Length > 0)
                {
                    Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|property ms-dsConsistencyGuid is not null length:|{DateTime.Now.ToString("o")}|{msDsConsistencyGuid.Length}");
                    adInfo.AdttrMsDsConsistencyGuid = new Guid(msDsConsistencyGuid);

                    // è-recept 2.2.1,
                    // požadavek na získání uživatelského identifikátoru z mS-DS-ConsistencyGuid atributu uživatele, nejedná se o rozšíření číselníku!
                    string usedConsistencyGuidAsObjectGuid = System.Configuration.ConfigurationManager.AppSettings["JalralixAdttrMsDsConsistencyGuidAsObjectGuid"];
                    if ("1".Equals(usedConsistencyGuidAsObjectGuid))
                    {
                        Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|property used ms-dsConsistencyGuid as objectguid|{DateTime.Now.ToString("o")}|{adInfo.Guid}|{adInfo.AdttrMsDsConsistencyGuid}");
                        adInfo.Guid = adInfo.AdttrMsDsConsistencyGuid;
                    }

                }

                adInfo.FirstName = GetPropertyValueSingle<string>(adsSearchResult, ADTTR_GIVENNAME);
                adInfo.LastName = GetPropertyValueSingle<string>(adsSearchResult, ADTTR_SN);
                adInfo.FullName = GetPropertyValueSingle<string>(adsSearchResult, ADTTR_NAME);
                adInfo.Email = GetPropertyValueSingle<string>(adsSearchResult, ADTTR_MAIL);

                groupNames = GetPropertyValues<string>(adsSearchResult, ADTTR_MEMBEROF);

                // è-recept, požadavek na získání identifikátoru relace z důvodu absence autentizace uživatele na lokální URL adrese
                adInfo.SessionId = "00000000000000000000000000000000";
            }
            else
            {
                Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|adsSearchResult NOT found|{DateTime.Now.ToString("o")}");
            }

            return adInfo;
        }
    }
}
