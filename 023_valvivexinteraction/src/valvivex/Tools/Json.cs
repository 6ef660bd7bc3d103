/*
 * Extends a Newtonsoft JObject with file persistence and lenient value lookup. Load merges a JSON
 * file's properties into the current object, and Save writes the whole object back, creating a
 * missing target directory after asking the user unless silent is set. The SelectValue overloads
 * turn a path lookup into a string and give an empty string when nothing matches.
 * SelectOrCreateArray makes sure an array property exists before callers add to it. Because the
 * class is itself the JObject, all of its state lives in its own properties.
 */
using valvivex.interaction;
using valvivex.interaction.logger;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

namespace valvivex.Tools
{
    [System.Runtime.InteropServices.ComVisible(false)]
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    public class Json : JObject, IDisposable
    {
        #region Public Methods

        /// <summary>
        /// Returns false when the file is missing, cannot be read or is not a JSON object.
        /// Properties are added to whatever the object already holds, so loading into a non-empty
        /// instance merges the two.
        /// </summary>
        public bool Load(string fileName)
        {
            var success = true;
            if (!File.Exists(fileName))
            {
                success = false; ;
                return success;
            }
            try
            {
                foreach (KeyValuePair<string, JToken> item in JObject.Parse(File.ReadAllText(fileName)))
                {
                    // A name that already exists takes the value from the file.
                    this[item.Key] = item.Value;
                }
            }
            catch
            {
                success = false;
            }
            return success;
        }

        public bool Save(string fileName, bool silent = false)
        {
            var success = true;
            // A bare file name has no directory part, so the directory check is skipped and the
            // file is written relative to the current working directory.
            string path = System.IO.Path.GetDirectoryName(fileName);
            if (!string.IsNullOrWhiteSpace(path))
                if (!Directory.Exists(path))
                {
                    DialogResult result = DialogResult.None;
                    if (!silent)
                    {
                        string msg = string.Format("Adresář '{0}' pro uložení souboru neexistuje.\nChcete ji vytvořit?", path);
                        result = MessageBox.Show(null, msg, "Dotaz", MessageBoxButtons.YesNo);
                    }

                    // In silent mode the directory is created without asking. A No answer returns
                    // false without writing anything.
                    if (result == DialogResult.Yes || silent)
                    {
                        try
                        {
                            Directory.CreateDirectory(path);
                        }
                        catch
                        {
                            // This error box is shown even when silent is true.
                            MessageBox.Show(null, string.Format("Adresář '{0}' se nepodařilo vytvořit.", path), "Chyba");
                            return false;
                        }
                    }
                    else return false;

                }

            try
            {
                // ToString produces indented JSON, and an existing file is overwritten.
                File.WriteAllText(fileName, this.ToString());
            }
            catch
            {
                success = false;
            }

            return success;
        }

        public bool IsEmpty()
        {
            return Count == 0;
        }

        #endregion

        #region IDisposable

        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }

        #endregion

        /// <summary>
        /// The string cast throws when the token is an object or array, and nothing here catches
        /// it. A missing token gives an empty string.
        /// </summary>
        public string SelectValue(string key)
        {
            string value = "";
            var token = SelectToken(key);
            if (token != null) value = (string)token;

            return value;
        }

        public static string SelectValue(JObject source, string key)
        {
            string value = "";
            // A null source gives an empty string instead of throwing.
            var token = source?.SelectToken(key);

            if (token != null) value = (string)token;

            return value;
        }

        public static string SelectValue(JToken source, string key)
        {
            string value = "";
            var token = source?.SelectToken(key);

            if (token != null) value = (string)token;

            return value;
        }

        /// <summary>
        /// Pridá objekt do existujúceho json pola
        /// </summary>
        /// <param name="path"></param>
        /// <param name="item"></param>
        public void AddObjectToArray(string path, JToken item)
        {
            ((JArray)this[path]).Add(item);
        }

        /// <summary>
        /// Vyber objektu na zadanej ceste. Ak neexistuje, vytvorí a vráti prázdne pole
        /// </summary>
        /// <param name="path"></param>
        public JToken SelectOrCreateArray(string path)
        {
            JToken json = null;
            // An existing token is returned whatever its type; only a missing one is replaced by a
            // new empty array.
            json = this.SelectToken(path);
            if (json == null)
            {
                // The property is named with the path text exactly as given, so the lookup that
                // follows finds it when path is a plain property name.
                this.Add(new JProperty(path, (JArray)Newtonsoft.Json.JsonConvert.DeserializeObject("[]")));
                json = this.SelectToken(path);
            }
            return json;
        }
    }
}
