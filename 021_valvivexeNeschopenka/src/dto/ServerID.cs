using System;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using valvivex.eNeschopenka.logger;
using valvivex.eNeschopenka.Senders.Servers;
using static valvivex.eNeschopenka.ComStarter;

namespace valvivex.eNeschopenka.dto
{
    /// <summary>
    /// Cizi tridu jako ICsszServer neumim na C++ Builderu vyuzit. Takze vytvorim stejnojmennou strukturu
    /// Jde o nic, za co by bylo treba take metody natahnout, takze jsou pripady,
    /// kdy se vysledek zpracovani ThisOstreUlozisteServer ani nevrati.
    /// ICsszServerClient totiz ma transient property ServerProxy.
    /// Takze plati, ze pokud je meho typu, jde puzit vysledek.ServerProxy.MistoOdeslaniElem.
    /// </summary>
    [ComVisible(false)]
    public class ServerID
    {
        /// <summary>
        /// Vraci identifikator serveru
        /// </summary>
        public CsszServerType ID => Server?.ID ?? CsszServerType.OSTRE_ULOZISTE;

        /// <summary>
        /// URL serveru
        /// </summary>
        public string GetUrl => Server?.Url;

        /// <summary>
        /// vraci Contract serveru--nemela by se vracet , ale nepodarilo se mi jinak zpristupnit 
        /// vlastnost, ktera nemusi byt pro C++ "na zavolani"
        /// </summary>
        internal ICsszServer Server { get; private set; }


        public ServerID(int id)
        {
            Server = AllocationServer(id);

            if (Server == null)
                throw new CsszException(11003, "Neznámá identifikace serveru. Povolené hodnoty jsou [" + AllowedValues() + "]");
        }

        /// <summary>
        /// Seznam usporadanych povolenych hodnot
        /// </summary>
        private string AllowedValues()
        {
            string result = "";
            string delimiter = "";

            var values = Enum.GetValues(typeof(CsszServerType));

            foreach (CsszServerType value in values)
            {
                result += delimiter + ((int)value).ToString();
                delimiter = ", ";
            }

            return result;
        }

        /// <summary>
        /// Stejnojmenna trida s csszmessaging ostre ulozisto. Z duvodu jednodussiho nactiani pres C++. 
        /// Jde o nic za co by bylo treba si "stloukat" instanci. Dalsi jeji instance DA SMYSL az po
        /// ThisOstreUlozisteServer, vyjimecne ReferenciniServer. Pred timto a nekterymi dalsimi 
        /// neni co nabidnout.
        /// </summary>
        internal ICsszServer AllocationServer(int serverId)
        {
            ICsszServer result = null;
            
            try
            {
                Type typeOfCsszServerClient = typeof(ICsszServerClient);

                foreach (var type in Assembly.GetExecutingAssembly().GetLoadableTypes().Where(type => type.GetInterfaces().Contains(typeOfCsszServerClient)))
                {
                    var csszServerClient = (ICsszServerClient)Activator.CreateInstance(
                        Assembly.GetAssembly(type).GetName().FullName,
                        type.FullName).Unwrap();

                    if (csszServerClient.IsMine(serverId))
                    {
                        result = csszServerClient.GetContract(Core.AisType, Core.AisUrl, Core.ServerName,
                             Core.ServerPort);
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Exception(ex, false);
                result = null;
            }

            if (result == null)
                Logger.Info("AllocationServer == null");

            return result;
        }
    }
}
