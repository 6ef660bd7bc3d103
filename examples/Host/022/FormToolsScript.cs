// Plays the host's scripts (not in the repository) for examples/Host: each method does what such a script does with
// 022's COM classes, with the script's own objects (a record with a Text property and a Join method, an XML
// document with loadXML) and the host's IStreams (Host.ManagedIStream over files). Built and run by
// examples/Host/022/run.sh:
//   mono bin/Host.exe bin/FormToolsScript.dll FormToolsScript <method> [args] [-- <method> [args]]...
using System;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;
using dialogfrmtools;
using DialogLicence;
using Host;

public class FormToolsScript
{
    // The script's own record object.
    public class Record
    {
        public string Text { get; set; }
        public string Join(string a, string b) { return a + " " + b; }
    }

    // The script's XML document (as MSXML's DOMDocument: loadXML answers whether the text was XML).
    public class XmlDocumentObject
    {
        public string xml = "";
        public bool loadXML(string text)
        {
            try { new System.Xml.XmlDocument().LoadXml(text); xml = text; return true; }
            catch (System.Xml.XmlException) { return false; }
        }
    }

    static readonly object Missing = System.Reflection.Missing.Value;

    // Fills a text stream from a record's property, reads it line by line, then from a method, reads it whole.
    public string FillAndRead(string text, string a, string b)
    {
        var record = new Record { Text = text };
        var stream = new ComHelperTextStream();
        stream.FillFromProperty("", record, "Text", Missing, Missing, Missing);
        var sb = new StringBuilder("Length " + stream.Length);
        while (!stream.EOF)
        {
            string line = stream.ReadLine;
            if (!stream.EOF) sb.Append(" | line: " + line);
        }
        stream.FillFromMethod("", record, "Join", a, b, Missing);
        return sb.Append(" | Join: " + stream.ReadToEnd()).ToString();
    }

    // Pushes a text into the record's property and into an XML document.
    public string Push(string text)
    {
        var record = new Record();
        new ComHelperTextStream(text).PushToProperty(record, "Text");
        var doc = new XmlDocumentObject();
        int loaded = new ComHelperTextStream(text).PushToMsxmlDocument(doc);
        return "Text = " + record.Text + " | loadXML = " + loaded + " | xml = " + doc.xml;
    }

    // Builds a text, packs it as Base64 in a code page and decodes it back with the same code page; saves it too.
    public string Base64(string text, int codePage, string file)
    {
        var builder = new ComHelperTextStreamBuilder();
        builder.Append(text);
        var packed = builder.BuildBase64(codePage);
        string base64 = packed.ReadToEnd();
        var unpacked = new ComHelperTextStream(base64);
        unpacked.DecodeBase64(codePage);
        string decoded = unpacked.AsString;
        new ComHelperTextStream(decoded).SaveToFile(file, codePage);
        return base64 + " -> " + decoded + " -> " + file + " (" + File.ReadAllBytes(file).Length + " bytes)";
    }

    // Starts a ping and polls its status as a script does, sleeping between polls.
    public int Ping(string host, int timeoutMs)
    {
        var monitor = new InetConnMonitor();
        monitor.TestServer(host);
        int status = 0;
        for (int waited = 0; status == 0 && waited < timeoutMs; waited += 100)
        {
            Thread.Sleep(100);
            status = monitor.GetServerStatus(host);
        }
        monitor.Close();
        return status;
    }

    // A refused call as the COM caller sees it: the error wrapped and mapped to an HRESULT.
    public string ComError()
    {
        try
        {
            new ComHelperTextStream().FillFromMethod("", new Record(), "GetHashCode", Missing, Missing, Missing);
            return "no error";
        }
        catch (Exception e)
        {
            var com = (System.Runtime.InteropServices.COMException)Dialog.ExceptionConvertor.ConvertToComException(new ApplicationException("FillFromMethod failed", e));
            return "0x" + com.ErrorCode.ToString("X8") + " " + com.Message.Replace("\n", " / ");
        }
    }

    // Converts an old licence with the stored renewed one, through the host's IStreams (COM interface).
    public string ConvertStoredLicence(string product, string serial, string oldLicenceFile)
    {
        var enrol = new LicenceEnrolFile();
        if (!enrol.IsAvalableNewLicence(product, serial))
            return "no renewed licence stored for " + serial;
        var renewed = new MemoryStream();
        enrol.FetchLicence(new ManagedIStream(new MemoryStream(File.ReadAllBytes(oldLicenceFile))), new ManagedIStream(renewed));
        return Encoding.UTF8.GetString(renewed.ToArray());
    }
}
