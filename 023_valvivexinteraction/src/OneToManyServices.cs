/*
 * Produces the one-to-many interaction link and its local-storage document from an input XML
 * document. Build delegates to LocalStorage.CreateLocalStorageOneToMany and keeps both the
 * returned document and the link. BuildBase64 runs Build and then replaces LocalStorage with a
 * Base64-wrapped copy. ServiceUrl separately maps a test server id to a relative service path.
 */
using valvivex.interaction.logger;
using System;
using valvivex.interaction.Tools;

namespace valvivex.interaction
{
    internal class OneToManyServices : IDisposable
    { 
        /// <summary>
        /// An id of -2 gives "di-dev/one-to-many-interactions"; any other id, such as 0, gives
        /// "di/one-to-many-interactions".
        /// </summary>
        public static string ServiceUrl(int testServerId)
        {
            switch (testServerId)
            {
                case -2:
                    return "di-dev/one-to-many-interactions";
                default:
                    return "di/one-to-many-interactions";
            }
        }

        Xml Input { get; set; }

        public Xml xmlOutput { get; private set; }

        /// <summary>
        /// Link na API
        /// </summary>
        public string Link { get; private set; }

        /// <summary>
        /// local storage (XML/Base64 v závislosti na volané metodě)
        /// </summary>
        public Xml LocalStorage { get; private set; }

        public OneToManyServices(Xml xmlInput)
        {
            Input = xmlInput;
        }

        public void Dispose()
        {
            Input = null;
        }

        internal String Build()
        {
            using (ServerSettings ServerSetup = new ServerSettings(Input))
            {
                using (LocalStorage ls = new LocalStorage(Input))
                {
                    // A failure in the builder comes back as an error document, so Build still
                    // returns the link.
                    LocalStorage = ls.CreateLocalStorageOneToMany();
                    Link = ls.Link;
                }
            }
            return Link;  
        }

        internal String BuildBase64()
        {
            Build();
            string ls = LocalStorage.ToString();
            // Content X becomes <localStorage>Base64(X)</localStorage>, and empty content becomes
            // <localStorage />.
            LocalStorage = !string.IsNullOrEmpty(ls) ? new Xml($"<localStorage>{Tool.ToBase64(ls)}</localStorage>") : new Xml("<localStorage />");
            return Link;
        }
    }
}
