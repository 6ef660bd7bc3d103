using System;
using System.IO;
using DORRILIN;

namespace msqlclio.Tests
{
    // A scratch folder with a database made through the client (msqlclio lower-cases addresses: the folder name is lower case).
    public sealed class Databases : IDisposable
    {
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "msqlclio-" + Guid.NewGuid().ToString("N"));
        public string Url { get { return "file://" + Folder + "/"; } }

        public Databases() { Directory.CreateDirectory(Folder); }

        public SqlClient Create(string moniker, string parameters = "")
        {
            var client = new SqlClient();
            client.CreateDatabase(moniker, Url, parameters);
            client.Attach(moniker, Url);
            return client;
        }

        public void Dispose()
        {
            try { Directory.Delete(Folder, true); } catch (IOException) { }
        }
    }
}
