using System;
using System.Collections.Generic;
using System.IO.Compression;
using System.Runtime.InteropServices;
using System.Xml.Serialization;

namespace valvivex.eNeschopenka.Dtos
{
  [ComVisible(false)]
  public class DetailPripadu : IDisposable
  {
    public DetailPripadu() { }

    /// <summary>
    /// Hlavička odpovědi detailu pro situaci dle údajů v aisu – plátce
    /// </summary>
    public DetailPripaduDto.Hlavicka OdpovedHlavicka { get; set; } = new DetailPripaduDto.Hlavicka();

    /// <summary>
    /// Zkopírované detailu pro situaci dle údajů v aisu – plátce
    /// </summary>
    public DetailPripaduDto.DetailPripaduDpn DetailPripaduEpn { get; set; } = new DetailPripaduDto.DetailPripaduDpn();
    /// <summary>
    /// Zkopírované žádosti třídy dto
    /// </summary>
    public List<DetailPripaduDto.Zadost> Zadosti;

    /// <summary>
    /// Vyčištění paměti
    /// </summary>
    public void Dispose()
    {
      this.OdpovedHlavicka = null;
      this.DetailPripaduEpn = null;
      if (Zadosti != null)
      {
        this.Zadosti.Clear();
        this.Zadosti = null;
      }
    }
  }
}
