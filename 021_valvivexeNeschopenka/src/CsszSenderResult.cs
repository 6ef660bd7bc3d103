/*
 * Pairs the parameters of a call with its ResultSender output and serializes both under one XML
 * element. That element holds an optional VALVIVEX summary from the epnResult, then Input, then
 * Output, in that order. Through IInterubleResult it always reports success and never asks for a
 * fail message.
 */
using System;
using System.Runtime.InteropServices;
using System.Xml; 
using valvivex.eNeschopenka.xmlSender;
using valvivex.eNeschopenka.logger;
using Newtonsoft.Json.Linq;
using valvivex.lib;

namespace valvivex.eNeschopenka {
  /// <summary>
  /// <para>Objekt s výsledky volání služeb z ModulCore.</para>
  /// t.j. IResult + IInterubleResult
  /// </summary>
  [ComVisible(false)]
  public class CsszSenderResult : IResult,  IInterubleResult, IDisposable {

    protected ResultSender XmlResult { get; set; }
    protected IParams Input;

    public bool Disposing { get; private set; } = false;

    bool IInterubleResult.IsSuccessful { get { return true; } }
    bool IInterubleResult.NeedFillFailMessage { get { return false; } }
    bool IResult.IsSuccessful { get { return true; } }
    bool IResult.NeedFillFailMessage { get { return false; } }

    /// <summary>
    /// Konstruktor
    /// </summary>
    /// <param name="input">Vstup dotazu</param>
    /// <param name="xmlResult">Výstup dotazu</param>
    public CsszSenderResult( IParams input, ResultSender xmlResult) {
      XmlResult = xmlResult;
      Input = input;
    }

    /// <summary>
    /// Uvolování zdrojů
    /// </summary>
    public void Dispose() {
      // Dispose runs only once; later calls return at once.
      if(Disposing) {
        return;
      }
      Disposing = true;
      XmlResult.FreeAndNull();
      Input = null;
    }

    /// <summary>
    /// Serializace obsahu objektu do XML
    /// </summary>
    /// <param name="elementName">Jméno kořenového uzlu serializačního objektu.</param>
    /// <param name="w">Objekt XmlWriter, do kterého se bude serializovat.</param>
    /// <param name="result">Soumarizující objekt s obecným výsledkem</param>
    public void ToXml(string elementName, System.Xml.XmlWriter w, epnResult result) {
      // Input is used without a null check, so ToXml must run before Dispose clears it.
      w.WriteStartElement(elementName);
      // The summary writes itself under VALVIVEX and receives itself again as its own result
      // argument.
      if ( result != null) { result.ToXml("VALVIVEX", w, result); }
      Input.ToXml( "Input", w );
      XmlResult.ToXml( "Output", w, result );
      w.WriteEndElement();
    }

    /// <summary>
    /// Serializace obsahu objektu do XML
    /// </summary>
    /// <param name="elementName">Jméno kořenového uzlu serializačního objektu.</param>
    /// <param name="w">Objekt XmlWriter, do kterého se bude serializovat.</param>
    public void ToXml( string elementName, System.Xml.XmlWriter w) {
      // Passing null skips the VALVIVEX element, and XmlResult.ToXml receives null as its result.
      this.ToXml(elementName, w, null);
    }
  }
}
