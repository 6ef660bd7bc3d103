/*
 * Writes one-line trace records through System.Diagnostics.Trace when the switch named after
 * HttpClientSender is enabled. Every overload funnels into WriteLine with a string payload, which
 * formats the line as "[eRecept]|type|timestamp|sign+message|data". The exception, stream and XML
 * overloads only turn their input into that payload first. Callers pass "+" on entry, "-" on exit,
 * "x" on failure and "" in between. WriteXmlNoPassword masks password and PIN elements in a copy
 * before logging, and WriteToFile dumps text to a separate file.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Diagnostics;
using valvivex.HttpService;

namespace valvivex.HttpServiceHelpers
{
    public static class TraceHelper
    {
        /// <summary>
        /// The default value "1" enables tracing unless the application's configuration sets this
        /// switch otherwise.
        /// </summary>
        private static BooleanSwitch ssIntf1 = new BooleanSwitch(typeof(HttpClientSender).Name, "Protokoluje eRecept", "1");

        public static bool Zapisovat()
        {
            return ssIntf1.Enabled;
        }

        public static void WriteLine(object holder, string sign, string message)
        {
            WriteLine(holder, sign, message, "");
        }

        /// <summary>
        /// Both the given switch and the global one must be enabled, since the inner WriteLine
        /// checks the global switch again.
        /// </summary>
        public static void WriteLineIf(BooleanSwitch zapisovat, object holder, string sign, string message)
        {
            if (!zapisovat.Enabled) return;
            WriteLine(holder, sign, message, "");
        }

        public static void WriteLineIf(BooleanSwitch zapisovat, object holder, string sign, string message, string data)
        {
            if (!zapisovat.Enabled) return;
            WriteLine(holder, sign, message, data);
        }

        public static void WriteLine(object holder, string sign, string message, string data)
        {
            if (Zapisovat())
            {
                StringBuilder line = new StringBuilder();
                line.Append("[eRecept]");
                line.Append("|");
                // A null holder is logged with the type "???".
                string type = "???";
                if (holder != null) type = holder.GetType().ToString();
                if (type.StartsWith("valvivex.eRecept."))
                {
                    type = type.Substring("valvivex.eRecept.".Length);
                }
                line.Append(type);
                line.Append("|");
                // Local time in sortable ISO 8601 form without a time zone.
                line.Append(DateTime.Now.ToString("s"));
                line.Append("|");
                line.Append(sign);
                // Sign and message are joined with no separator, so "+" and
                // "GetCertificateFromStore" give "+GetCertificateFromStore".
                line.Append(message);
                // When data is empty, both the data field and its separator are left out.
                if (!string.IsNullOrEmpty(data))
                {
                    line.Append("|");
                    line.Append(data);
                }
                Trace.WriteLine(line.ToString());
            }
        }

        /// <summary>
        /// This overload does not check the switch itself; the string overload it calls does.
        /// </summary>
        public static void WriteLine(object holder, string sign, string message, Exception e)
        {
            if (e == null)
            {
                WriteLine(holder, sign, message, "Není předána exception");
                return;
            }
            StringBuilder sb = new StringBuilder();
            sb.Append(e.GetType().ToString());
            sb.Append("|");
            sb.Append(e.Message);
            sb.Append("|");
            // StackTrace is null for an exception that was never thrown, so only type and message
            // are logged then.
            if (e.StackTrace != null) sb.Append(e.StackTrace.Trim());
            WriteLine(holder, sign, message, sb.ToString());
            if (e.InnerException != null)
            {
                // Each nested inner exception becomes its own line, with one more
                // "|InnerException" appended to the message per level.
                WriteLine(holder, sign, message + "|InnerException", e.InnerException);
            }
        }

        /// <summary>
        /// Needs a seekable stream with a known Length.
        /// </summary>
        public static void WriteLine(object holder, string sign, string message, Stream data)
        {
            int limit = 10 * 1024;
            if (Zapisovat())
            {
                string str = "";
                // Reads from the start whatever the caller's position is, and rewinds again
                // afterwards so the caller can read the content anew.
                data.Seek(0, SeekOrigin.Begin);
                byte[] b = new byte[data.Length];
                if (data.Length >= int.MaxValue)
                {
                    str = "Neumím zalogovat dlouhý stream.";
                }
                else
                {
                    data.Read(b, 0, (int)data.Length);
                    str = Encoding.UTF8.GetString(b);
                }
                data.Seek(0, SeekOrigin.Begin);
                // The limit counts decoded characters; a 25000-character body logs its first 10240
                // characters plus a note giving both counts.
                if (str.Length <= limit)
                {
                    WriteLine(holder, sign, message, str);
                    return;
                }
                WriteLine(holder, sign, message, str.Substring(0, limit) + string.Format(" {{zapsáno prvních {0} znaků z {1}. }}", limit, str.Length));
            }
        }

        public static void WriteXmlNoPassword(object holder, string sign, string message, XmlDocument data)
        {
            if (Zapisovat())
            {
                // Masking is done on this copy, so the caller's document is left unchanged.
                XmlDocument logDoc = new XmlDocument();
                using (MemoryStream msSource = new MemoryStream())
                {
                    XmlWriterSettings settings = new XmlWriterSettings();
                    settings.Indent = false;
                    settings.Encoding = new UTF8Encoding(true);
                    using (XmlWriter writer = XmlWriter.Create(msSource, settings))
                    {
                        data.WriteTo(writer);
                    }
                    msSource.Seek(0, SeekOrigin.Begin);
                    logDoc.Load(msSource);
                    // XPath names are case-sensitive, hence one query per spelling; other
                    // spellings such as "PassWord", attributes, and elements in an XML namespace
                    // are not masked.
                    foreach (XmlNode node in logDoc.SelectNodes("//Password"))
                    {
                        node.InnerText = "*";
                    }
                    foreach (XmlNode node in logDoc.SelectNodes("//password"))
                    {
                        node.InnerText = "*";
                    }
                    foreach (XmlNode node in logDoc.SelectNodes("//PASSWORD"))
                    {
                        node.InnerText = "*";
                    }
                    foreach (XmlNode node in logDoc.SelectNodes("//Pin"))
                    {
                        node.InnerText = "*";
                    }
                    foreach (XmlNode node in logDoc.SelectNodes("//pin"))
                    {
                        node.InnerText = "*";
                    }
                    foreach (XmlNode node in logDoc.SelectNodes("//PIN"))
                    {
                        node.InnerText = "*";
                    }
                    // Truncating before rewriting keeps the longer unmasked text from surviving
                    // past the end of the masked output.
                    msSource.Seek(0, SeekOrigin.Begin);
                    msSource.SetLength(0);
                    using (XmlWriter writer = XmlWriter.Create(msSource, settings))
                    {
                        logDoc.WriteTo(writer);
                    }
                    string str = "";
                    msSource.Seek(0, SeekOrigin.Begin);
                    byte[] b = new byte[msSource.Length];
                    if (msSource.Length >= int.MaxValue)
                    {
                        str = "Neumím zalogovat dlouhý xml.";
                    }
                    else
                    {
                        msSource.Read(b, 0, (int)msSource.Length);
                        str = Encoding.UTF8.GetString(b);
                    }
                    WriteLine(holder, sign, message, str);
                }
            }
        }

        /// <summary>
        /// Writes nothing unless tracing is enabled.
        /// </summary>
        public static void WriteToFile(object holder, string nadpis, string content)
        {
            if (Zapisovat())
            {
                // A fresh GUID name means each call creates a new file, relative to the process's
                // current directory, with the title on the first line.
                string koren = Guid.NewGuid().ToString() + ".log";
                System.IO.File.WriteAllText(koren, nadpis + Environment.NewLine + content);
            }
        }

    }

}
