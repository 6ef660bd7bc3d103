using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.IO.IsolatedStorage;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using valvivex.eNeschopenka.Tools.Helpers;
using valvivex.eNeschopenka.Tools.UI.Common;

namespace valvivex.eNeschopenka.UI
{
  /// <summary> Uloží parametry forem v jejich posledním tvaru (pozici)</summary>
  [ComVisible(false)]
  class UserPreferences : IUserPreferencesPersistor
  {
    #region fields
    string _fileName;
    DataTable _dt;
    object _lockObj = new object();
    #endregion

    #region constructor
    /// <summary> constructor</summary>
    /// <param name="fileName">The name of isolated storage file where user preferences will be saved.</param>
    public UserPreferences(string fileName)
    {
      if (string.IsNullOrEmpty(fileName))
        throw new ArgumentNullException(nameof(fileName));

      this._fileName = fileName;

      DataSet ds = new DataSet("Configuration");
      DataTable configTable = ds.Tables.Add("Config");
      configTable.Columns.Add("Key", typeof (string)).ColumnMapping = MappingType.Attribute;
      configTable.PrimaryKey = new[] {configTable.Columns["Key"]};

      DataTable dataTable = ds.Tables.Add("Data");
      dataTable.Columns.Add("Key", typeof (string)).ColumnMapping = MappingType.Hidden;
      dataTable.Columns.Add("Name", typeof (string)).ColumnMapping = MappingType.Attribute;
      dataTable.Columns.Add("Value", typeof (string)).ColumnMapping = MappingType.Attribute;
      dataTable.PrimaryKey = new[] {dataTable.Columns["Key"], dataTable.Columns["Name"]};
      dataTable.ParentRelations.Add(configTable.Columns["Key"], dataTable.Columns["Key"]).Nested = true;
      this._dt = dataTable;

      this.LoadData();
    }
    #endregion

    #region public methods
    /// <summary>Saves data to isolated storage file.</summary>
    public void Save()
    {
      SaveData();
    }

    /// <summary>Delete all data from isolated storage file.</summary>
    public void DeleteAll()
    {
      DeleteIsolatedStorageFile();
    }
    #endregion

    #region indexer
    /// <summary>Gets or sets the value assigned to specified key and name in the collection as a System.String object.</summary>
    public string this[string key, string name]
    {
      get
      {
        if (string.IsNullOrEmpty(key))
          throw new ArgumentNullException(nameof(key));
        if (string.IsNullOrEmpty(name))
          throw new ArgumentNullException(nameof(name));

        lock (_lockObj)
        {
          DataRow row = this.FindRow(key, name);
          if (row != null)
            return row["Value"].ToString();
          return null;
        }
      }
      set
      {
        if (string.IsNullOrEmpty(key))
          throw new ArgumentNullException(nameof(key));
        if (string.IsNullOrEmpty(name))
          throw new ArgumentNullException(nameof(name));

        lock (_lockObj)
        {
          DataRow row = FindRow(key, name);
          if (row != null)
          {
            if (value == null)
              _dt.Rows.Remove(row);
            else
              row["Value"] = value;
          }
          else if (value != null)
          {
            DataTable parentTable = _dt.ParentRelations[0].ParentTable;
            if (parentTable.Select(string.Format("[Key]='{0}'", key.Replace("'", "''"))).Length < 1)
              parentTable.Rows.Add(key);
            _dt.Rows.Add(key, name, value);
          }
        }
      }
    }
    #endregion

    #region indexer
    /// <summary>Gets or sets a UserPreferencesKeyWrapper object that contains all name (string) and value (string) pairs for a specified key.</summary>
    public UserPreferencesKeyWrapper this[string key]
    {
      get
      {
        if (string.IsNullOrEmpty(key))
          throw new ArgumentNullException(nameof(key));
        return new UserPreferencesKeyWrapper(this, key);
      }
    }
    #endregion

    #region privates
    /// <summary>Loads data from isolated storage file.</summary>
    void LoadData()
    {
      lock (_lockObj)
      {
        using (IsolatedStorageFile fileStorage = IsolatedStorageFile.GetStore(IsolatedStorageScope.User | IsolatedStorageScope.Assembly, null, null))
        {
          try
          {
            using (IsolatedStorageFileStream fs = new IsolatedStorageFileStream(_fileName, FileMode.Open, FileAccess.Read, FileShare.Read, fileStorage))
            {
              _dt.DataSet.ReadXml(fs);
            }
          }
          catch (FileNotFoundException)
          {
            ;
            // if the isolated storage file doesn't exist
          }
        }
      }
    }

    /// <summary>Saves data to isolated storage file.</summary>
    void SaveData()
    {
      lock (_lockObj)
      {
        using (IsolatedStorageFile fileStorage = IsolatedStorageFile.GetStore(IsolatedStorageScope.User | IsolatedStorageScope.Assembly, null, null))
        {
          using (IsolatedStorageFileStream fs = new IsolatedStorageFileStream(_fileName, FileMode.Create, FileAccess.Write, FileShare.Read, fileStorage))
          {
            _dt.DataSet.WriteXml(fs, XmlWriteMode.IgnoreSchema);
          }
        }
      }
    }

    /// <summary>Delete isolated storage file.</summary>
    void DeleteIsolatedStorageFile()
    {
      lock (_lockObj)
      {
        using (IsolatedStorageFile fileStorage = IsolatedStorageFile.GetStore(IsolatedStorageScope.User | IsolatedStorageScope.Assembly, null, null))
        {
          fileStorage.DeleteFile(this._fileName);
        }
      }
    }

    /// <summary>  Try to find data row by unique combination {key + name}.</summary>
    /// <param name="key">The key of row to find.</param>
    /// <param name="name">The name of row to find.</param>
    /// <returns> Data row if found, otherwise <c>null</c>.</returns>
    DataRow FindRow(string key, string name)
    {
      DataRow[] rows = _dt.Select(string.Format("[Key]='{0}' AND [Name]='{1}'", key.Replace("'", "''"), name.Replace("'", "''")));

      if (rows.Length == 1)
        return rows[0];
      if (rows.Length == 0)
        return null;

      throw new InvalidOperationException(string.Format("Invalid count of records {0} for key='{1}' and name='{2}'.", rows.Length, key, name));
    }
    #endregion
  }


  /// <summary> Provides access to the name and value pairs stored for a single key.</summary>
  class UserPreferencesKeyWrapper
  {
    #region fields
    UserPreferences _up;
    string _key;
    #endregion

    #region constructor
    /// <summary>Initializes a new instance of the UserPreferencesKeyWrapper class.</summary>
    public UserPreferencesKeyWrapper(UserPreferences userPreferences, string key)
    {
      if (userPreferences == null)
        throw new ArgumentNullException(nameof(userPreferences));
      if (string.IsNullOrEmpty(key))
        throw new ArgumentNullException(nameof(key));
      _up = userPreferences;
      _key = key;
    }
    #endregion

    #region public methods
    /// <summary>Saves user preferences from collection to persisted place.</summary>
    public void Save()
    {
      _up.Save();
    }
    #endregion

    #region indexer
    /// <summary>Gets or sets the value stored under the specified name.</summary>
    public string this[string name]
    {
      get
      {
        if (string.IsNullOrEmpty(name))
          throw new ArgumentNullException(nameof(name));
        return _up[_key, name];
      }
      set
      {
        if (string.IsNullOrEmpty(name))
          throw new ArgumentNullException(nameof(name));
        _up[_key, name] = value;
      }
    }
    #endregion

    /// <summary>Set null value for key and holder parameters.</summary>
    public void SetNullValue(string name)
    {
      if (string.IsNullOrEmpty(name))
        throw new ArgumentNullException(nameof(name));
      _up[_key, name] = null;
    }

    /// <summary>Sets Rectangle value for key and holder parameters.</summary>
    public void SetValue(string name, System.Drawing.Rectangle value)
    {
      if (string.IsNullOrEmpty(name))
        throw new ArgumentNullException(nameof(name));
      _up[_key, name] = ConversionHelper.ToString(value);
    }

    /// <summary>Gets the Rectangle value saved for the value.</summary>
    /// <returns>If the specified value exist, value is returned, otherwise <c>null</c> is returned.</returns>
    public System.Drawing.Rectangle? GetRectangleValue(string name)
    {
      if (string.IsNullOrEmpty(name))
        throw new ArgumentNullException(nameof(name));
      string s = _up[_key, name];
      return string.IsNullOrEmpty(s) ? (System.Drawing.Rectangle?)null : ConversionHelper.ToRectangle(s);
    }

    /// <summary>Set FormWindowState value for key and holder parameters.</summary>
    public void SetValue(string name, FormWindowState value)
    {
      if (string.IsNullOrEmpty(name))
        throw new ArgumentNullException(nameof(name));
      _up[_key, name] = ConversionHelper.ToString(value);
    }

    /// <summary>Gets the FormWindowState value saved for the value.</summary>
    /// <returns>If the specified value exist, value is returned, otherwise <c>null</c> is returned.</returns>
    public FormWindowState? GetFormWindowStateValue(string name)
    {
      if (string.IsNullOrEmpty(name))
        throw new ArgumentNullException(nameof(name));
      string s = _up[_key, name];
      return string.IsNullOrEmpty(s) ? (FormWindowState?)null : ConversionHelper.ToFormWindowState(s);
    }

    /// <summary>Set SizeF value for key and holder parameters.</summary>
    public void SetValue(string name, System.Drawing.SizeF value)
    {
      if (string.IsNullOrEmpty(name))
        throw new ArgumentNullException(nameof(name));
      _up[_key, name] = ConversionHelper.ToString(value);
    }

    /// <summary>Gets the SizeF value saved for the value.</summary>
    /// <returns>If the specified value exist, value is returned, otherwise <c>null</c> is returned.</returns>
    public System.Drawing.SizeF? GetSizeFValue(string name)
    {
      if (string.IsNullOrEmpty(name))
        throw new ArgumentNullException(nameof(name));
      string s = _up[_key, name];
      return string.IsNullOrEmpty(s) ? (System.Drawing.SizeF?)null : ConversionHelper.ToSizeF(s);
    }


    /// <summary>Set bool value for key and holder parameters.</summary>
    public void SetValue(string name, bool value)
    {
      if (string.IsNullOrEmpty(name))
        throw new ArgumentNullException(nameof(name));
      _up[_key, name] = ConversionHelper.ToString(value);
    }

    /// <summary>Gets the bool value saved for the value.</summary>
    /// <returns>If the specified value exist, value is returned, otherwise <c>null</c> is returned.</returns>
    public bool? GetBooleanValue(string name)
    {
      if (string.IsNullOrEmpty(name))
        throw new ArgumentNullException(nameof(name));
      string s = _up[_key, name];
      return string.IsNullOrEmpty(s) ? (bool?)null : ConversionHelper.ToBoolean(s);
    }
  }
}
