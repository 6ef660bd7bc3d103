using System;

namespace valvivex.eNeschopenka
{
  public partial class CsszException
  {
    /// <summary>Konstruktor, do kterého vedou ostatní: kód chyby, zpráva (bez zprávy text kódu z CsszErrors) a zápis do logu.</summary>
    public CsszException(Exception exception, int errorCode, string message)
        : base(string.IsNullOrEmpty(message) ? CodeToDescription(errorCode, true, exception) : message, exception)
    {
      ErrorCode = errorCode;
      ErrorMessage = base.Message;
      methodBase = GetSourceMethod();
      if (exception != null)
        WriteToLog(exception);
      else
        WriteToLog();
    }
  }
}
