using System.Collections.Generic;
using System.Data;
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using System.IO.IsolatedStorage;
using VALVIVEX.Tools.UI.Common;
using VALVIVEX.Tools.Helpers;

namespace Dialog.Advert2.DocumentViewerBase
{
    /// <summary>
    /// Represents persistent preferences storage system. Provides API for managing all storage (Save method, delete all settings in specified group)
    /// anbd also individual settings.
    /// </summary>
    internal class Preferences : IUserPreferencesPersistor
    {
        private string _fileName;
        private bool _perUser;
        private DataTable _dt;
        private object _lockObj = new object();

        /// <summary>
        /// Constructor. Loads all data from XML configuration file.
        /// </summary>
        public Preferences(string fileName, bool perUser)
        {
            if (string.IsNullOrEmpty(fileName))
                throw new ArgumentNullException("fileName");

            _fileName = fileName;
            _perUser = perUser;


            //Setup datatable structure

            DataSet ds = new DataSet("Configuration");

            DataTable configDataTable = ds.Tables.Add("Config");
            DataColumn config_keyCol = configDataTable.Columns.Add("Key", typeof(string));
            config_keyCol.ColumnMapping = MappingType.Attribute;
            configDataTable.PrimaryKey = new DataColumn[] { configDataTable.Columns["Key"] };

            DataTable configDataDataTable = ds.Tables.Add("Data");
            DataColumn config_data_keyCol = configDataDataTable.Columns.Add("Key", typeof(string));
            config_data_keyCol.ColumnMapping = MappingType.Hidden;
            DataColumn config_data_name = configDataDataTable.Columns.Add("Name", typeof(string));
            config_data_name.ColumnMapping = MappingType.Attribute;
            DataColumn config_data_value = configDataDataTable.Columns.Add("Value", typeof(string));
            config_data_value.ColumnMapping = MappingType.Attribute;
            configDataDataTable.PrimaryKey = new DataColumn[] { configDataDataTable.Columns["Key"], configDataDataTable.Columns["Name"] };

            DataRelation rel = configDataDataTable.ParentRelations.Add(configDataTable.Columns["Key"], configDataDataTable.Columns["Key"]);
            rel.Nested = true;

            _dt = configDataDataTable;

            LoadData();

        }

        public void Save()
        {
            SaveData();
        }

        public void DeleteKey(string key)
        {
            if (string.IsNullOrEmpty(key))
                throw new ArgumentNullException("key");

            lock (_lockObj)
            {
                DataRow[] foundRows = _dt.Select(string.Format("[Key]='{0}'", EscapeFilterValue(key)));
                foreach (DataRow row in foundRows)
                    row.Delete();

                _dt.AcceptChanges();
            }
        }

        public string this[string key, string name]
        {
            get
            {
                if (string.IsNullOrEmpty(key))
                    throw new ArgumentNullException("key");

                if (string.IsNullOrEmpty(name))
                    throw new ArgumentNullException("name");

                lock (_lockObj)
                {
                    DataRow found = FindRow(key, name);
                    if (found != null)
                    {
                        return found["Value"].ToString();
                    }
                    return null;
                }
            }
            set
            {
                if (string.IsNullOrEmpty(key))
                    throw new ArgumentNullException("key");

                if (string.IsNullOrEmpty(name))
                    throw new ArgumentNullException("name");

                lock (_lockObj)
                {
                    DataRow found = FindRow(key, name);
                    if (found != null)
                    {
                        if (value == null)
                        {
                            //Deleted row by zůstal v DataTable, proto se řádek odstraní přes Rows.Remove()
                            _dt.Rows.Remove(found);
                        }
                        else
                            found["Value"] = value;
                    }
                    else
                    {
                        if (value != null)
                        {
                            DataTable configTable = _dt.ParentRelations[0].ParentTable;
                            if (configTable.Select(string.Format("[Key]='{0}'", EscapeFilterValue(key))).Length < 1)
                                configTable.Rows.Add(new object[] { key });


                            _dt.Rows.Add(new object[] { key, name, value });
                        }
                    }
                }
            }
        }


        public PreferencesKeyWrapper this[string key]
        {
            get
            {
                if (string.IsNullOrEmpty(key))
                    throw new ArgumentNullException("key");

                return new PreferencesKeyWrapper(this, key);
            }
        }


        private void LoadData()
        {
            lock (_lockObj)
            {
                using (IsolatedStorageFile isf = IsolatedStorageFile.GetStore(GetScope(), null, null))
                {
                    try
                    {
                        using (IsolatedStorageFileStream isfs = new IsolatedStorageFileStream(_fileName, FileMode.Open, FileAccess.Read, FileShare.Read, isf))
                        {
                            _dt.DataSet.ReadXml(isfs);
                        }
                    }
                    catch (FileNotFoundException)
                    {
                        //Nie je zapisany nijaky config subor
                    }
                    catch (XmlException xe)
                    {
                        isf.DeleteFile(_fileName);
                        if (IsRootElementMissing(xe))
                        {
                            //tato situacia moze nastat pri restore zo VSS (tie restorne prazdny subor)
                            Trace.TraceError(xe.ToString());
                        }
                        else
                        {
                            throw;
                        }
                    }
                }
            }
        }

        private void SaveData()
        {
            lock (_lockObj)
            {
                using (IsolatedStorageFile isf = IsolatedStorageFile.GetStore(GetScope(), null, null))
                {
                    using (IsolatedStorageFileStream isfs = new IsolatedStorageFileStream(_fileName, FileMode.Create, FileAccess.Write, FileShare.Read, isf))
                    {
                        _dt.DataSet.WriteXml(isfs, XmlWriteMode.IgnoreSchema);
                        isfs.Flush(true);
                        isfs.Close();
                    }
                }
            }
        }

        private IsolatedStorageScope GetScope()
        {
            IsolatedStorageScope scope = IsolatedStorageScope.Assembly;

            if (_perUser)
                scope |= IsolatedStorageScope.User;
            else
                scope |= IsolatedStorageScope.Machine; //not supported on Vista and higher

            return scope;
        }

        /// <summary>
        /// Return DataRow for given key and name. Return null if row does not exists.
        /// </summary>
        private DataRow FindRow(string key, string name)
        {
            DataRow[] foundRows = _dt.Select(string.Format("[Key]='{0}' AND [Name]='{1}'", EscapeFilterValue(key), EscapeFilterValue(name)));
            if (foundRows.Length == 1)
                return foundRows[0];
            else if (foundRows.Length == 0)
                return null;
            else
                throw new InvalidOperationException(string.Format("Invalid count of records {0} for key='{1}' and name='{2}'.", foundRows.Length, key, name));
        }

        /// <summary>
        /// Escapes a value used inside a quoted DataTable filter expression.
        /// </summary>
        private static string EscapeFilterValue(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Setup of XmlElement.LoadXml required existence of root element in data structure of XML file. This is not benefitial for us, because we want to no loss settings
        /// between application restart in situation, that somehow lost root element. This behavior is told by exception-based desing. 
        /// </summary>
        private bool IsRootElementMissing(XmlException xmlEx)
        {
            string res = null;

            //There is not public access to this information in XmlException class, so 
            //we are using reflection for assigning value to local variable && next we compare variable with known resource identifier.

            PropertyInfo pi = typeof(XmlException).GetProperty("ResString", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.GetProperty);
            if (pi != null && pi.PropertyType == typeof(string))
                res = pi.GetValue(xmlEx, null) as string;

            return string.Equals(res, "Xml_MissingRoot", System.StringComparison.OrdinalIgnoreCase);
        }
    }
}
