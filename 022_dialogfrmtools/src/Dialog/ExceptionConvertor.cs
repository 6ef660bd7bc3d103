using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Dialog {
  public class ExceptionConvertor {
    public static Exception ConvertToComException(Exception e) {
      Exception ret;
      if (e is ApplicationException || e is System.ComponentModel.Win32Exception) {
        Object b = null;
        StringBuilder sb = new StringBuilder();

        sb.AppendFormat("{0}\n\n", e.Message);

        //hledam inner exception
        for (Exception innerEx = e.InnerException; innerEx != null && b == null; innerEx = innerEx.InnerException) {
          sb.AppendFormat("{0}: {1}\n", innerEx.GetType().Name, innerEx.Message);

          if (b == null) {
            if (innerEx is System.ComponentModel.Win32Exception) {
              //pokud je chyba aplikacni a z Win32
              b = unchecked((int)(0x80070000 + (UInt16)((System.ComponentModel.Win32Exception)innerEx).NativeErrorCode));
            } else if (innerEx is ApplicationErrNoException) {
              //pokus je chyba aplikaci
              b = ((ApplicationErrNoException)innerEx).ErrorCode;
            }
          }
        }
        if (b == null) {  //pokud je chyba bezna netreti a generalni
          b = unchecked((int)0x80004005);
        }
        ret = new COMException(sb.ToString(), (int)b);
      } else {
        //tohle je zrejme klasicka systemova exception, tu tohle pretypovani s prohozenim nevadi
        ret = e;
      }

      return ret;
    }

    public static Exception ConvertToComExceptionCallStack(Exception e) {
      Exception ret;

      Object b = null;
      StringBuilder sb = new StringBuilder();

      sb.AppendFormat("{0}\n\n", e.Message);

      //hledam inner exception
      for (Exception innerEx = e.InnerException; innerEx != null && b == null; innerEx = innerEx.InnerException) {
        sb.AppendFormat("{0}: {1}\n", innerEx.GetType().Name, innerEx.Message);

        if (b == null) {
          if (innerEx is System.ComponentModel.Win32Exception) {
            //pokud je chyba aplikacni a z Win32
            b = unchecked((int)(0x80070000 + (UInt16)((System.ComponentModel.Win32Exception)innerEx).NativeErrorCode));
          } else if (innerEx is ApplicationErrNoException) {
            //pokus je chyba aplikaci
            b = ((ApplicationErrNoException)innerEx).ErrorCode;
          }
        }
      }
      sb.AppendFormat("{0}\n\n", e.StackTrace);
      if (b == null) {
        //pokud je chyba bezna netreti a generalni
        b = unchecked((int)0x80004005);
      }

      //konverze na hexa hodnotu a naopačné přetypování do COM_ERROR_EXCEPTION
      ret = new COMException(sb.ToString(), (int)b);
      return ret;
    }

  }
}
