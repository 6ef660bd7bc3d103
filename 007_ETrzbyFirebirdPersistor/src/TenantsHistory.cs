namespace ETrzbyFirebirdPersistor
{
    using System;
    using System.Data;
    using System.IO;
    using System.IO.IsolatedStorage;
    using System.Reflection;
    using System.Xml;

    /// <summary>
    /// TenantsHistory - história tenantov
    /// </summary>
    public class TenantsHistory
    {

        /// <summary>
        /// fileName
        /// </summary>
        private string _fileName;

        /// <summary>
        /// dt
        /// </summary>
        private System.Data.DataTable _dt;

        /// <summary>
        /// lockObj
        /// </summary>
        private object _lockObj = new object();

        /// <summary>
        /// ctor
        /// </summary>
        /// <param name="fileName">file name</param>
        public TenantsHistory(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                throw new ArgumentNullException("fileName");
            }

            _fileName = fileName;

            // Create DataTable structure.
            DataSet ds = new DataSet("TenantsHistory");
            DataTable dt = ds.Tables.Add("Tenant");
            dt.Columns.Add("AisType", typeof(System.String)).ColumnMapping = MappingType.Attribute;
            dt.Columns.Add("AisUrl", typeof(System.String)).ColumnMapping = MappingType.Attribute;
            dt.PrimaryKey = new DataColumn[] { dt.Columns["AisType"], dt.Columns["AisUrl"] };
            _dt = dt;

            LoadData();
        }

        /// <summary>
        /// Save
        /// </summary>
        public void Save()
        {
            SaveData();
        }

        /// <summary>
        /// AddTenantHistory - přidá AisType a AisUrl do historie
        /// </summary>
        /// <param name="AisType">AisType</param>
        /// <param name="AisUrl">AisUrl</param>
        public void AddTenantHistory(string AisType, string AisUrl)
        {
            if (string.IsNullOrEmpty(AisType))
            {
                throw new ArgumentNullException("AisType");
            }

            if (string.IsNullOrEmpty(AisUrl))
            {
                throw new ArgumentNullException("AisUrl");
            }

            lock (_lockObj)
            {
                if (FindRow(AisType, AisUrl) == null)
                {
                    _dt.Rows.Add(new object[] { AisType, AisUrl });
                }
            }
        }

        /// <summary>
        /// GetTenantsHistoryList - vráti zoznam tenantov z histórie.
        /// </summary>
        /// <returns>object[]</returns>
        public object[] GetTenantsHistoryList()
        {
            lock (_lockObj)
            {
                object[] returnTenants = new object[_dt.Rows.Count];
                for (int i = 0; i < _dt.Rows.Count; i++)
                {
                    returnTenants[i] = new string[] { _dt.Rows[i]["AisType"].ToString(), _dt.Rows[i]["AisUrl"].ToString() };
                }

                return returnTenants;
            }
        }

        #region Private

        /// <summary>
        /// LoadData
        /// </summary>
        private void LoadData()
        {
            lock (_lockObj)
            {
                using (var storage = IsolatedStorageFile.GetStore(
                        IsolatedStorageScope.User |
                        IsolatedStorageScope.Assembly,
                        null, null))
                {
                    try
                    {
                        using (var stream = new IsolatedStorageFileStream(
                                _fileName,
                                FileMode.Open,
                                FileAccess.Read,
                                FileShare.Read,
                                storage))
                        {
                            _dt.DataSet.ReadXml(stream);
                        }
                    }
                    catch (FileNotFoundException)
                    {
                        // It's OK, file doesn't exist yet 
                    }
                    catch (XmlException xmlEx)
                    {
                        // An empty file is considered as invalid (or missing) XML,
                        // because a root element is absent.

                        // So, if a "root element missing" exception was thrown...
                        if (IsRootElementMissing(xmlEx))
                        {
                            // Delete an empty file
                            storage.DeleteFile(_fileName);

                            // ...and notify the upper level via a special exception.
                            throw new EmptyTenantsHistoryFileException(
                                    string.Format("Tenants history file '{0}' is empty", _fileName),
                                    xmlEx);
                        }
                        else // error in the middle of XML
                        {
                            throw;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// SaveData
        /// </summary>
        private void SaveData()
        {
            lock (_lockObj)
            {
                using (var storage = IsolatedStorageFile.GetStore(
                            IsolatedStorageScope.User |
                            IsolatedStorageScope.Assembly,
                            null, null))
                {
                    using (var stream = new IsolatedStorageFileStream(
                                    _fileName,
                                    FileMode.Create,
                                    FileAccess.Write,
                                    FileShare.Read,
                                    storage))
                    {
                        _dt.DataSet.WriteXml(stream, XmlWriteMode.IgnoreSchema);
                        stream.Flush(true);
                        stream.Close();
                    }
                }
            }
        }

        /// <summary>
        /// FindRow 
        /// </summary>
        /// <param name="AisType">AisType</param>
        /// <param name="AisUrl">AisUrl</param>
        /// <returns>Returns matching row or null if not found</returns>
        private DataRow FindRow(string AisType, string AisUrl)
        {
            DataRow[] rows = _dt.Select(string.Format("[AisType]='{0}' AND [AisUrl]='{1}'",
                AisType.Replace("'", "''"), AisUrl.Replace("'", "''")));

            if (rows.Length == 1)
            {
                return rows[0];
            }

            if (rows.Length == 0)
            {
                return null;
            }

            throw new InvalidOperationException(string.Format("Invalid count of records {0} for AisType='{1}' and AisUrl='{2}'.",
                    rows.Length, AisType, AisUrl));
        }

        /// <summary>
        /// IsRootElementMissing
        /// </summary>
        /// <param name="xmlEx">XmlException</param>
        /// <returns>Returns if root element is missing</returns>
        private bool IsRootElementMissing(XmlException xmlEx)
        {
            string resString = null;

            // The resource name of the message we are looking for
            // is read from a private property of XmlException
            PropertyInfo resStringProperty = typeof(XmlException).GetProperty(
                            "ResString",
                            BindingFlags.NonPublic | BindingFlags.Instance |
                                BindingFlags.GetProperty | BindingFlags.Public);

            if ((resStringProperty != null) && (resStringProperty.PropertyType == typeof(string)))
            {
                resString = resStringProperty.GetValue(xmlEx, null) as string;
            }

            return string.Equals(resString, "Xml_MissingRoot",
                StringComparison.OrdinalIgnoreCase);
        }


        #endregion

    }
}
