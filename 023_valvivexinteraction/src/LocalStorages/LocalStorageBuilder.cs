/*
 * Builds the XML handed to a LocalStorage component. The contract and Link decide the uri. The
 * localStorage part carries a caller key and value, token data, the state code, the allowLio flag
 * and, for short or missing tokens, the contract credentials. BuildDrugCodes can update State,
 * AllowLio and Token from a drug-code reply, and BuildXDocument then reads them. Dispose clears
 * the contract, so neither method can run afterwards.
 */
namespace valvivex.interaction.LocalStorages
{
    using System;
    using System.Xml.Linq;
    using valvivex.interaction.Interfaces;
    using valvivex.interaction.Tools;
    using logger;

    using Newtonsoft.Json.Linq;

    /// <summary>
    /// Vytváří soubor pro komponentu LocalStorage
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    class LocalStorageBuilder : IDisposable
    {
        private string _token = null;
        #region Properties
        private IServerContract contract { get; set; }
        private string jti { get; set; }
        /// <summary>
        /// Setting Token runs TokenManipulator with the contract ID and the current State, then
        /// stores its result and jti. If that throws, the raw value is kept and jti stays as it
        /// was.
        /// </summary>
        public string Token
        {
            get
            {
                return _token;
            }
            private set
            {
                try
                {
                    string _jti;
                    _token = TokenManipulator.Token(value, contract.ID, out _jti, State);
                    jti = _jti;
                }
                catch
                {
                    _token = value;
                }
            }
        }
        public string Link { get; private set; }
        public bool AllowLio { get; internal set; }
        public string State { get; internal set; }
        #endregion

        public LocalStorageBuilder(string token, IServerContract contract, string link, string state)
        {
            Logger.Method();

            // The contract and State are assigned before Token because the Token setter reads
            // both.
            this.contract = contract;
            State = state;
            Token = token;
            Link = link;
        }
        public void Dispose()
        {
            contract = null;
            Logger.Result();
        }

        /// <summary>
        /// Zkonstruuje <see cref="XDocument"/>
        /// </summary>
        /// <param name="key">Klíč pro serverLink</param>
        /// <param name="value">Hodnota pro tento klíč</param>
        /// <returns>XDocument</returns>
        public XDocument BuildXDocument(string key, string value)
        {
            Logger.Method();

            string Udl = (contract.IsArmy || contract.ID == 2 ? string.Format(contract.ServerUrl, "") : Link);

            // A token of 512 or more characters goes into the document in place of the user and
            // password entries; a shorter or null token gets the credentials instead. XElement
            // skips the null entries that AddElement returns.
            XDocument xmldocument = new XDocument(
                new XElement("Root",
                    new XElement("uri", Udl.Split(new[] { '#' })[0].Replace("#", "")),
                    new XElement("localStorage",
                        AddElement(true, key, value),
                        (Token?.Length >= 512 ? AddElement(false, "token", Token) : null),
                        AddElement(false, "jti", jti),
                        AddElement(false, "stateDrugCode", State),
                        AddElement(false, "allowLio", AllowLio.ToString()),
                        ((Token?.Length ?? 0) < 512 ? AddElement(true, "user", contract.Uzivatel) : null),
                        ((Token?.Length ?? 0) < 512 ? AddElement(true, "password", contract.Heslo) : null)
                    )
                )
            );
            return xmldocument;
        }
        /// <summary>
        /// Reads drugs from the JSON with line breaks stripped. stateDrugCode falls back to
        /// stateCodes when it is empty.
        /// </summary>
        internal string BuildDrugCodes(Xml input)
        {
            Logger.Method();
            JObject json = JsonBuilder.ConvertCodeToJson(input);

            _ = valvivex.Tools.JsonTool.SelectValue(json, "drugs", out string drugCode);
            drugCode = drugCode.Replace("\n","").Replace("\r","");

            _ = valvivex.Tools.JsonTool.SelectValue(json, "stateDrugCode", out string _state);
            if (Tool.IsNullOrEmpty(_state))
                _ = valvivex.Tools.JsonTool.SelectValue(json, "stateCodes", out _state);
            State = _state;

            _ = valvivex.Tools.JsonTool.SelectValue(json, "allowLio", out string _allowLio);
            AllowLio = Tool.IsBool(_allowLio);

            _ = valvivex.Tools.JsonTool.SelectValue(json, "token", out string Token2);
            // When the reply has no token, the current one is kept. Either way the assignment
            // reruns the setter, this time with the State just read.
            Token = Token2 ?? Token;

            return drugCode;
        }
        /// <summary>
        /// Returns null when the key or the value is empty. With povinnost false, a value that is
        /// only whitespace is dropped; with true it still yields an element whose value is trimmed
        /// to empty.
        /// </summary>
        private XElement AddElement(bool povinnost, string key, string hodnota)
        {
            if (Tool.IsNullOrEmpty(key) || Tool.IsNullOrEmpty(hodnota))
                return null;

            if (povinnost == false)
            {
                if (hodnota.Trim() != "")
                    return new XElement("add"
                        , new XElement("key", key)
                        , new XElement("value", hodnota.TrimEnd())
                    );
                else
                    return null;
            }
            return new XElement("add"
                        , new XElement("key", key)
                        , new XElement("value", hodnota.TrimEnd())
                    );
        }
    }
}
