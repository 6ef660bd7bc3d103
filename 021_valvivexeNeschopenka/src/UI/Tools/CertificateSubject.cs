/*
 * Extracts named attributes from a certificate subject string with regular expressions. Each
 * single-value property returns null for an empty subject or a missing attribute. Otherwise it
 * returns the text after the first matching KEY= up to the next comma or the end, XML-escaped by
 * SecurityElement.Escape. For example, the subject "CN=Test User, O=Example" gives CN "Test User"
 * and O "Example".
 */
using System.Collections.Generic;
using System.Security;

namespace valvivex.eNeschopenka.UI.Tools
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class CertificateSubject
  {
    #region Constructor
    public CertificateSubject(string Subject)
    {
      this.Subject = Subject;
    }
    #endregion

    #region Private property
    private string Subject;
    #endregion


    #region Publish
    public string CN
    {
      get
      {
        if(string.IsNullOrEmpty(Subject))
          return null;
        return getValue("(CN=)+(.*?)(,|$)");
      }
    }
    public string SerialNumber
    {
      get
      {
        if(string.IsNullOrEmpty(Subject))
          return null;
        return getValue("(SERIALNUMBER=)+(.*?)(,|$)");
      }
    }
    public string T
    {
      get
      {
        if(string.IsNullOrEmpty(Subject))
          return null;
        // The word boundary keeps T= from matching inside ST=, so "ST=Region" gives no T value.
        return getValue("\\b(T=)+(.*?)(,|$)");
      }
    }
    public string O
    {
      get
      {
        if(string.IsNullOrEmpty(Subject))
          return null;
        return getValue("(O=)+(.*?)(,|$)");
      }
    }
    public string G
    {
      get
      {
        if (string.IsNullOrEmpty(Subject))
          return null;
        return getValue("(G=)+(.*?)(,|$)");
      }
    }
    public string SN
    {
      get
      {
        if (string.IsNullOrEmpty(Subject))
          return null;
        return getValue("(SN=)+(.*?)(,|$)");
      }
    }
    public List<string> OU
    {
      get
      {
        // Unlike the single-value properties, this collects every OU match. It returns null for an
        // empty subject and an empty list when no OU is present.
        List<string> results = new List<string>();
        if(string.IsNullOrEmpty(Subject))
          return null;
        System.Text.RegularExpressions.Regex r = new System.Text.RegularExpressions.Regex("(OU=)+(.*?)(,|$)");
        foreach(System.Text.RegularExpressions.Match m in r.Matches(Subject))
        {
            results.Add(SecurityElement.Escape(m.Groups[2]?.Value) ?? "");
        }
        return results;
      }
    }
    #endregion

    #region Get Value From Subject
    private string getValue(string regEx)
    {
      System.Text.RegularExpressions.Regex r = new System.Text.RegularExpressions.Regex(regEx);
      System.Text.RegularExpressions.Match m = r.Match(Subject);
      // Group 2 holds the value between the key and the delimiter.
      if(!m.Success)
        return null;
      return SecurityElement.Escape(m.Groups[2]?.Value);
    }
    #endregion
  }
}
