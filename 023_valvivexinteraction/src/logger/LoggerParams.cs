/*
 * Pairs a parameter name with an arbitrary value; the constructor sets both.
 */
using System.Runtime.InteropServices;

namespace valvivex.interaction.logger
{
   [ComVisible(false)]
   public class LoggerParams
   {
      public object value { get; set; }
      public string name { get; set; } = "";

      #region .  Konstruktory  .

      /// <summary>
      /// konstruktor pro obj
      /// </summary>
      public LoggerParams( string name, object o )
      {
         this.name = name;
         this.value = o;
      }

      #endregion
   }
}
