using System;
using System.Diagnostics;
using System.IO;
using System.Xml;

namespace raldezo.Jalralix
{
    /// <summary>
    /// Přihlášení integrované s doménou (AD): uživatele zjistí UserAdInfoResolver, výsledek se zapíše
    /// ve stejném tvaru jako odpověď přihlášení přes server (response/result, guid, jména, email).
    /// </summary>
    public class JalralixLogin
    {
        private static readonly BooleanSwitch ssIntf = new BooleanSwitch(typeof(JalralixLogin).Name.ToLowerInvariant(), "Protokoluje rozhranni " + typeof(JalralixLogin), "1");

        public string LoginUI(int hwnd, Stream authResult)
        {
            Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|+LoginUI|{DateTime.Now:o}|{hwnd}");
            UserAdInfo adInfo = UserAdInfoResolver.LoginAgainstServer();
            bool isValid = adInfo != null && adInfo.Guid.HasValue && !string.IsNullOrEmpty(adInfo.SessionId);
            using (XmlWriter w = XmlWriter.Create(authResult, new XmlWriterSettings { Indent = true }))
            {
                w.WriteStartDocument();
                w.WriteStartElement("response");
                w.WriteStartElement("result");
                w.WriteAttributeString("isValid", XmlConvert.ToString(isValid));
                w.WriteElementString("sessionId", adInfo?.SessionId ?? "");
                w.WriteEndElement();
                if (adInfo != null)
                {
                    if (adInfo.Guid.HasValue) w.WriteElementString("guid", XmlConvert.ToString(adInfo.Guid.Value));
                    if (adInfo.FullName != null) w.WriteElementString("fullName", adInfo.FullName);
                    if (adInfo.FirstName != null) w.WriteElementString("firstName", adInfo.FirstName);
                    if (adInfo.LastName != null) w.WriteElementString("lastName", adInfo.LastName);
                    if (adInfo.Email != null) w.WriteElementString("email", adInfo.Email);
                }
                w.WriteEndElement();
                w.WriteEndDocument();
            }
            authResult.Flush();
            string result = isValid ? adInfo.SessionId : string.Empty;
            Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|-LoginUI|{DateTime.Now:o}|{result}");
            return result;
        }
    }
}
