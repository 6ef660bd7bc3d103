/*
 * The bubble's per-user preferences in one XML file:
 *   <Preferences><Key name="BubbleForm2"><Value name="UserScaling">Bigger</Value></Key></Preferences>
 * Setting a value to null removes it; Save writes the file (creating its folder).
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using VALVIVEX.Tools.UI.Common;

namespace VALVIVEX.Tools.UI.Bubble
{
    internal class BubbleUserPreferences : IUserPreferencesPersistor
    {
        private readonly string _fileName;
        private readonly Dictionary<string, Dictionary<string, string>> _values = new Dictionary<string, Dictionary<string, string>>();
        private readonly object _lock = new object();

        public static string DefaultFileName => Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "VALVIVEX", "Bubble", "UserPreferences.xml");

        public BubbleUserPreferences(string fileName)
        {
            _fileName = fileName ?? throw new ArgumentNullException(nameof(fileName));
            if (!File.Exists(fileName))
                return;
            var doc = new XmlDocument();
            doc.Load(fileName);
            foreach (XmlElement key in doc.SelectNodes("/Preferences/Key"))
                foreach (XmlElement value in key.SelectNodes("Value"))
                    this[key.GetAttribute("name"), value.GetAttribute("name")] = value.InnerText;
        }

        public string this[string key, string name]
        {
            get
            {
                lock (_lock)
                    return _values.TryGetValue(key, out var names) && names.TryGetValue(name, out var value) ? value : null;
            }
            set
            {
                lock (_lock)
                {
                    if (!_values.TryGetValue(key, out var names))
                        _values[key] = names = new Dictionary<string, string>();
                    if (value == null)
                        names.Remove(name);
                    else
                        names[name] = value;
                }
            }
        }

        public void Save()
        {
            var doc = new XmlDocument();
            var root = doc.AppendChild(doc.CreateElement("Preferences"));
            lock (_lock)
            {
                foreach (var key in _values)
                {
                    if (key.Value.Count == 0)
                        continue;
                    var keyElement = (XmlElement)root.AppendChild(doc.CreateElement("Key"));
                    keyElement.SetAttribute("name", key.Key);
                    foreach (var value in key.Value)
                    {
                        var valueElement = (XmlElement)keyElement.AppendChild(doc.CreateElement("Value"));
                        valueElement.SetAttribute("name", value.Key);
                        valueElement.InnerText = value.Value;
                    }
                }
            }
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(_fileName)));
            doc.Save(_fileName);
        }
    }
}
