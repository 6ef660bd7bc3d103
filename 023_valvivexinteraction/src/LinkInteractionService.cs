/*
 * Builds the link and local-storage data for the LIO interaction view from an input XML document.
 * The constructor stores the input and runs Build, which resolves server settings, takes an
 * interim link from the contract URL and then lets LocalStorage produce both the storage XML and
 * the final link. Assigning LocalStorage also recalculates a Base64-wrapped copy. Afterwards the
 * string and IStream accessors return either the plain or the Base64 form. Construction errors are
 * logged and not thrown, so Link and LocalStorage can remain unset.
 */
using System;
using System.Runtime.InteropServices;
using valvivex.interaction.Tools;
using valvivex.interaction.logger;
using System.Runtime.InteropServices.ComTypes;

namespace valvivex.interaction
{
    [ComVisible(false)]
    internal class LinkInteractionService : IDisposable
    {
        /// <summary>
        /// Kept in step by the LocalStorage setter. Content X becomes "&lt;localStorage&gt;" +
        /// Base64(X) + "&lt;/localStorage&gt;", and empty content becomes "&lt;localStorage /&gt;".
        /// </summary>
        string localStorageAsBase64 { get; set; }

        private Xml xmlInput = null;
        private Xml Input
        {
            get
            {
                return xmlInput;
            }
            set
            {
                xmlInput = value;
            }
        }

        /// <summary>
        /// Link na API
        /// </summary>
        public string Link { get; private set; }

        /// <summary>
        /// Read lazily from StateCodes with cs as the default and then cached; an empty cached
        /// value is read again on the next access.
        /// </summary>
        private string _state = null;
        private string state
        {
            get
            {
                if (Tool.IsNullOrEmpty(_state))
                {
                    _state = Input?.SelectSingleValue("StateCodes") ?? "cs";
                }
                return _state;
            }
        }

        /// <summary>
        /// local storage (XML/Base64 v závislosti na volané metodě)
        /// </summary>
        private Xml _localStorage { get; set; }
        private Xml LocalStorage
        {
            get
            {
                return _localStorage;
            }
            // A null value makes value.ToString() throw. That exception is logged, _localStorage
            // becomes null and the Base64 copy keeps its previous content.
            set
            {
                _localStorage = value;
                try
                {
                    if (Tool.IsNotNullOrEmpty(value.ToString()))
                    {
                        localStorageAsBase64 = "<localStorage>" + Tool.ToBase64(value.ToString()) + "</localStorage>";
                    }
                    else
                    {
                        localStorageAsBase64 = "<localStorage />";
                    }
                }
                catch (Exception exc)
                {
                    Logger.Exception(exc, true);
                }
            }
        }

        /// <summary>
        /// Any exception from Build is logged here instead of propagating to the caller.
        /// </summary>
        public LinkInteractionService(Xml input)
        {
            Logger.Method();
            try
            {
                Input = input;
                Build();
            }
            catch (Exception exc)
            {
                Logger.Exception(exc, true);
            }
        }

        public void Dispose()
        {
            _localStorage?.Dispose();
            LocalStorage?.Dispose();
            Logger.Result();
        }

        internal void LocalStorageToIStream(IStream output)
        {
            try
            {
                // Passes null to the stream writer when no local storage was built.
                StreamConventor.StringToIStream(output, LocalStorage?.ToString());
            }
            catch (Exception exc)
            {
                Logger.Exception(exc, true);
            }
        }

        internal void LocalStorageBase64ToIStream(IStream output)
        {
            try
            {
                StreamConventor.StringToIStream(output, localStorageAsBase64);
            }
            catch (Exception exc)
            {
                Logger.Exception(exc, true);
            }
        }

        internal string LocalStorageToString()
        {
            return LocalStorage?.ToString();
        }

        internal string LocalStorageBase64ToString()
        {
            return localStorageAsBase64;
        }

        private void Build()
        {
            using (ServerSettings ss = new ServerSettings(Input))
            {
                Link = string.Format(ss.Contract.ServerUrl, "");
                using (LocalStorage ls = new LocalStorage(Input))
                {
                    // Passes the cached state, which defaults to cs.
                    LocalStorage = ls.CreateLocalStorageLIO(state);
                    Link = ls.Link;
                }
            }
        }
    }
}
