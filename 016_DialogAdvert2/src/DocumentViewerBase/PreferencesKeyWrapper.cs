using System;
using System.Drawing;
using System.Windows.Forms;
using VALVIVEX.Tools.Helpers;

namespace Dialog.Advert2.DocumentViewerBase
{
    /// <summary>
    /// Helper class. Wraps Preferences class using specified group name.
    /// </summary>
    internal class PreferencesKeyWrapper
    {
        private Preferences _prefs;
        private string _key;


        public PreferencesKeyWrapper(Preferences preferences, string key)
        {
            if (preferences == null)
                throw new ArgumentNullException("preferences");

            if (string.IsNullOrEmpty(key))
                throw new ArgumentNullException("key");

            _prefs = preferences;
            _key = key;
        }

        /// <summary>
        /// Provides indexer for access to setting values in current group.
        /// </summary>
        public string this[string name]
        {
            get
            {
                if (string.IsNullOrEmpty(name))
                    throw new ArgumentNullException("name");

                return _prefs[_key, name];
            }
            set
            {
                if (string.IsNullOrEmpty(name))
                    throw new ArgumentNullException("name");

                _prefs[_key, name] = value;
            }
        }

        public void Save()
        {
            _prefs.Save();
        }

        public void SetNullValue(string name)
        {
            if (string.IsNullOrEmpty(name))
                throw new ArgumentNullException("name");

            //Null value causes remove setting with specified name from the configuration
            _prefs[_key, name] = null;
        }

        public void DeleteAll()
        {
            _prefs.DeleteKey(_key);
        }

        /// <summary>
        /// Stores value of type Rectangle with specified name into the configuration
        /// </summary>
        public void SetValue(string name, Rectangle value)
        {
            if (string.IsNullOrEmpty(name))
                throw new ArgumentNullException("name");

            _prefs[_key, name] = ConversionHelper.ToString(value);
        }

        /// <summary>
        /// Returns stored value of type Rectangle with specified name from the configuration.
        /// If value does not exists in the configuration, return null.
        /// </summary>
        public Rectangle? GetRectangleValue(string name)
        {
            if (string.IsNullOrEmpty(name))
                throw new ArgumentNullException("name");

            string persValue = _prefs[_key, name];
            if (string.IsNullOrEmpty(persValue))
                return null;

            return ConversionHelper.ToRectangle(persValue);
        }

        /// <summary>
        /// Stores value of type FormWindowState with specified name into the configuration
        /// </summary>
        public void SetValue(string name, FormWindowState value)
        {
            if (string.IsNullOrEmpty(name))
                throw new ArgumentNullException("name");

            _prefs[_key, name] = ConversionHelper.ToString(value);
        }

        /// <summary>
        /// Returns stored value of type FormWindowState with specified name from the configuration.
        /// If value does not exists in the configuration, return null.
        /// </summary>
        public FormWindowState? GetFormWindowStateValue(string name)
        {
            if (string.IsNullOrEmpty(name))
                throw new ArgumentNullException("name");

            string persValue = _prefs[_key, name];
            if (string.IsNullOrEmpty(persValue))
                return null;

            return ConversionHelper.ToFormWindowState(persValue);
        }

        /// <summary>
        /// Stores value of type SizeF with specified name into the configuration
        /// </summary>
        public void SetValue(string name, SizeF value)
        {
            if (string.IsNullOrEmpty(name))
                throw new ArgumentNullException("name");

            _prefs[_key, name] = ConversionHelper.ToString(value);
        }

        /// <summary>
        /// Returns stored value of type SizeF with specified name from the configuration.
        /// If value does not exists in the configuration, return null.
        /// </summary>
        public SizeF? GetSizeFValue(string name)
        {
            if (string.IsNullOrEmpty(name))
                throw new ArgumentNullException("name");

            string persValue = _prefs[_key, name];
            if (string.IsNullOrEmpty(persValue))
                return null;

            return ConversionHelper.ToSizeF(persValue);
        }

        /// <summary>
        /// Stores value of type bool with specified name into the configuration
        /// </summary>
        public void SetValue(string name, bool value)
        {
            if (string.IsNullOrEmpty(name))
                throw new ArgumentNullException("name");

            _prefs[_key, name] = ConversionHelper.ToString(value);
        }

        /// <summary>
        /// Returns stored value of type bool with specified name from the configuration.
        /// If value does not exists in the configuration, return null.
        /// </summary>
        public bool? GetBooleanValue(string name)
        {
            if (string.IsNullOrEmpty(name))
                throw new ArgumentNullException("name");

            string persValue = _prefs[_key, name];
            if (string.IsNullOrEmpty(persValue))
                return null;

            return ConversionHelper.ToBoolean(persValue);
        }

        /// <summary>
        /// Stores value of type enum (value types based on Enum) with specified name into the configuration
        /// </summary>
        public void SetValue(string name, Enum value)
        {
            if (string.IsNullOrEmpty(name))
                throw new ArgumentNullException("name");

            _prefs[_key, name] = value.ToString();
        }

        /// <summary>
        /// Returns stored value of enum (value types based on Enum) if type T with specified name from the configuration.
        /// If value does not exists in the configuration, return null.
        /// </summary>
        public T? GetEnumValue<T>(string name) where T : struct
        {
            if (string.IsNullOrEmpty(name))
                throw new ArgumentNullException("name");

            if (!typeof(Enum).IsAssignableFrom(typeof(T)))
                throw new InvalidOperationException(string.Format("Typeparam T of this method must be enum. Current type is {0}", typeof(T)));

            string persValue = _prefs[_key, name];
            if (string.IsNullOrEmpty(persValue))
                return null;

            return (T)Enum.Parse(typeof(T), persValue);
        }
    }
}
