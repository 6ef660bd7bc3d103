/*
 * Loads an INI file in one pass into two tables. One holds, per section, the queue of its
 * non-blank trimmed lines in file order. The other holds, per section-and-key pair, the text after
 * the first '='. Section and key names are upper-cased on the way in, so every lookup ignores
 * case.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.IO;
using System.Text;

namespace raldezo{
	  public class IniFile
		{
     
    /// <summary>
    /// Composite key for the values table. Upper-casing in the constructor makes Equals
    /// case-insensitive, and the hash comes from the same upper-cased text, so equal keys hash
    /// alike.
    /// </summary>
    private class sectionKeyInfo
    {
      public readonly String Key;
      public readonly String Section;

      public sectionKeyInfo(String section, String key)
      {
        Section = section.ToUpper();
        Key = key.ToUpper();
      }

      public override bool Equals(object obj)
      {
        var other = obj as sectionKeyInfo;
        var equals=other!=null;
        if(equals){
          equals &= Section.Equals(other.Section);
          equals &= Key.Equals(other.Key);
        }
         return equals;
      }

      public override int GetHashCode()
      {
        return String.Format("[{0}]{1}", Section, Key).GetHashCode();
      }
    }

    private Hashtable lines = new Hashtable();
    private Hashtable values = new Hashtable();
    
    
      #region 公有方法

    public IniFile(string iniFileName)
    {
      // The file is read as ASCII, so bytes above 127 decode as '?'.
      using(var reader= new System.IO.StreamReader(iniFileName, Encoding.ASCII))
      {
        // Lines before the first header go into the section named by the empty string.
        String currentSection = "";        
        String line;
        
        while((line = reader.ReadLine()) !=null)
        {
          var trimedLine = line.Trim();
          if( trimedLine.Length>0){
            if (trimedLine.StartsWith("[") && trimedLine.EndsWith("]")) {
              // For example, "[Main]" gives "MAIN". A repeated header reuses the existing queue,
              // so its lines are appended.
              currentSection = trimedLine.Substring(1, trimedLine.Length - 2).ToUpper();
              if (!lines.ContainsKey(currentSection))
              {
                lines.Add(currentSection, new System.Collections.Queue());
              }
            }
            else
            {
              if (!lines.ContainsKey(currentSection))
              {
                lines.Add(currentSection, new System.Collections.Queue());
              }
              ((System.Collections.Queue)lines[currentSection]).Enqueue(trimedLine);
              // The '=' position is taken in the untrimmed line. The key is trimmed but the value
              // is not, so "  a = b" stores key "A" with value " b".
              var iPos=line.IndexOf('=');
              // A line without '=', comments included, becomes a key with an empty value. A later
              // duplicate key overwrites the earlier value.
              if(iPos == -1){
                var key=trimedLine;
                values[new sectionKeyInfo(currentSection, key)]="";
                continue;
              }
              var keyString = line.Substring(0, iPos).Trim();
              var keyValue="";
              if(line.Length>iPos+1){
                keyValue=line.Substring(iPos+1,line.Length-(iPos+1));
              }
              
              values[new sectionKeyInfo(currentSection, keyString)]=keyValue;
            }

          }
        }
      }
      
    }


    #endregion

    #region 保护方法


    /// <summary>
    /// 根据指定的Section返回对应Section下的所有Key
    /// </summary>
    public string[] GetKeys(String section)
    {
        StringCollection result = new StringCollection();

        // Stored sections are upper-case and the comparison ignores case. Keys come back
        // upper-cased, in Hashtable order rather than file order.
        foreach(sectionKeyInfo key in values.Keys)
        {
          if(String.Compare(key.Section,section,true)==0)
            if(!result.Contains(key.Key)) result.Add(key.Key);
        }

        String[] keys = new String[result.Count];
        result.CopyTo(keys,0);
        return keys;
    }

    #endregion    

    #region 获取Ini文件里指定的Section名称列表
    /// <summary>
    /// 获取Ini文件里指定的Section名称列表
    /// </summary>
    public String[] Sections
    {
        get
        {
            // Names are upper-cased, include "" when lines precede the first header, and follow
            // Hashtable order.
            var lines = this.lines;
            var result = new string[lines.Keys.Count];
            lines.Keys.CopyTo(result, 0);
            return result;
        }
      }
      #endregion

    #region 根据指定的Section名称返回所有行列表
    /// <summary>
    /// 根据指定的Section名称返回所有行列表
    /// </summary>
    public String[] Getlines(String section)
    {
      // An unknown section gives null, and a null section throws on ToUpper.
      section = section.ToUpper();
      if (!lines.ContainsKey(section))
      {
           return null;
      }
     
      System.Collections.ICollection tmp =(ICollection)lines[section];
      var result = new string[tmp.Count];
      tmp.CopyTo(result, 0);
      
      
      return result;
    }
    #endregion
        
    #region 读Ini文件

    public string GetValue(String section,string key)
    {
      // Null when the key is absent, and "" for a bare key.
      var sectionKey= new sectionKeyInfo(section, key);
      return (String)values[sectionKey];
    }
    
    #endregion
		}
  
}
