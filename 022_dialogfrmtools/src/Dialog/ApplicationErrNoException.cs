using System;

namespace Dialog
{
  /// <summary>
  /// Třída pro obsluhu COM chyb pro vykazování chyb aplikačního typu.
  /// Tyto chyby slouží k indikací funkční chyby v aplikaci a není to systémová chyba.
  /// Proto při zachytávání C# chvyb, předávaných do VBS, se klasické chyby, jako je např.
  /// ApplicationException převádí na obecnou hodnotu 0x80004005, a popis chyby je kódem uložen
  /// v ERR.Number a  popis v  ERR.Descrtiption.
  /// Chyby odvozené od této třídy nejsou převáděny na stadard a  jsou předávány přímo do ERR.Number
  /// jako dekadická hodnota.
  /// </summary>
  public class ApplicationErrNoException : ApplicationException
  {

    #region Protected Data

    //kód chyby specifické aplikace
    private short applicationErrorCode;
    #endregion
    public ApplicationErrNoException(string message, Int16 errorCode)
      : base(message)
    {
      applicationErrorCode = errorCode;
    }

    public ApplicationErrNoException(string message, Int16 errorCode, Exception innerException)
      : base(message, innerException)
    {
      applicationErrorCode = errorCode;
    }

    public int ApplicationErrorCode
    {
      get
      {
        return applicationErrorCode;
      }
    }

    /// <summary>
    /// V C# aplikacích je nutné použít ErrorCode, aby se zajistilo správné zachycení výjimky v C# aplikace.
    /// Ta tuto výjimku pouze zachytí a vynechá spojovací člen v Excepce. Následně se opět vygeneruje jako běžná COMException
    /// ale s dekadickým číslem.
    /// </summary>
    public virtual int ErrorCode
    {
      get
      {
        return unchecked((int)0x80040000) + (UInt16)applicationErrorCode;
      }
    }
  }
}
