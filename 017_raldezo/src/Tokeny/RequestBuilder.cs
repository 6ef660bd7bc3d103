/*
 * Collects string and boolean properties into one JSON object and renders it as indented JSON
 * text.
 */
using System;
using System.Runtime.InteropServices;
using Newtonsoft.Json.Linq;

namespace raldezo.Tokeny
{
    [ComVisible(false)]
    [Guid("87BB50B5-DA87-4B84-83EF-6A12CF09795A")]
    internal class RequestBuilder : IDisposable
    {
        private readonly JObject json = new JObject();

        public void Dispose()
        {
            // After this, ToString returns an empty object ("{}").
            json.RemoveAll();
        }

        /// <summary>
        /// A required key with a null or empty value throws before anything is added. A value that
        /// is not required but is null is still stored, as a JSON null.
        /// </summary>
        public void Add(string key, string value, bool required = false)
        {
            if (required && string.IsNullOrEmpty(value))
                throw new ArgumentNullException("Položka '" + key + @"' nesmí být prázdná.",
                    new Exception("Property '" + key + "' isn't be empty or null."));

            json.Add(new JProperty(key, value));
        }

        public void Add(string key, bool value)
        {
            json.Add(new JProperty(key, value));
        }

        public override string ToString()
        {
            return json.ToString();
        }
    }
}
