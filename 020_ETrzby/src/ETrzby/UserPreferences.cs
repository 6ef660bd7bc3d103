/*
 * The module's user preferences (window layout and column settings): values by key and name, kept in an
 * XML file under the user's local application data folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using VALVIVEX.Tools.UI.Common;

namespace ETrzby
{
    internal sealed class UserPreferences : IUserPreferencesPersistor
    {
        private readonly string _filePath;
        private readonly Dictionary<Tuple<string, string>, string> _values = new Dictionary<Tuple<string, string>, string>();
        private readonly object _lock = new object();

        public UserPreferences(string fileName)
        {
            if (string.IsNullOrEmpty(fileName)) throw new ArgumentNullException(nameof(fileName));
            _filePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), fileName);
            try
            {
                if (File.Exists(_filePath))
                    foreach (XElement data in XDocument.Load(_filePath).Root.Elements("Config").Elements("Data"))
                        _values[Tuple.Create((string)data.Parent.Attribute("Key"), (string)data.Attribute("Name"))] = (string)data.Attribute("Value");
            }
            catch (Exception ex) when (ex is IOException || ex is System.Xml.XmlException || ex is UnauthorizedAccessException)
            {
                System.Diagnostics.Trace.WriteLine(ex);
            }
        }

        public string this[string key, string name]
        {
            get
            {
                if (string.IsNullOrEmpty(key)) throw new ArgumentNullException(nameof(key));
                if (string.IsNullOrEmpty(name)) throw new ArgumentNullException(nameof(name));
                lock (_lock)
                    return _values.TryGetValue(Tuple.Create(key, name), out string value) ? value : null;
            }
            set
            {
                if (string.IsNullOrEmpty(key)) throw new ArgumentNullException(nameof(key));
                if (string.IsNullOrEmpty(name)) throw new ArgumentNullException(nameof(name));
                lock (_lock)
                {
                    if (value == null) _values.Remove(Tuple.Create(key, name));
                    else _values[Tuple.Create(key, name)] = value;
                }
            }
        }

        public void Save()
        {
            lock (_lock)
            {
                var root = new XElement("Configuration",
                    _values.GroupBy(p => p.Key.Item1).Select(g => new XElement("Config", new XAttribute("Key", g.Key),
                        g.Select(p => new XElement("Data", new XAttribute("Name", p.Key.Item2), new XAttribute("Value", p.Value))))));
                Directory.CreateDirectory(Path.GetDirectoryName(_filePath));
                new XDocument(root).Save(_filePath);
            }
        }
    }
}
