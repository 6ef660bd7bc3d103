/*
 * Declares the COM contract of an ActiveX banner control and the interfaces it uses internally. A
 * host calls the dispatch-visible methods to create a banner from a definition file, read its
 * parameters, push buttons by type name and draw text, and it receives clicks through the event
 * interface. Resource servers supply banner lists, definition documents and bitmaps.
 * IBannerControl is hidden from COM and exposes the form members that banner code needs.
 */
using System;

using System.Windows.Forms;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Diagnostics.Contracts;
using System.Runtime.InteropServices.ComTypes;
using System.Xml;

namespace Dialog.Advert2
{
    #region ActiveX interfaces
    //-------------------------- implementace AXInterface

    [ComVisible(true)]
    [Guid("AF632EB5-D0D7-4351-A1FA-739163634EF0")]
    public interface IAdvert2Control
    {
        /// <summary>
        /// Every dispatch ID comes from the ControlMethods, ControlProperties and ControlEvents
        /// enums, so late-bound COM clients depend on those numbers, and changing an enum value
        /// breaks them.
        /// </summary>
        [DispId((int)ControlMethods.CreateBanner)]
        void CreateBanner(string defFile, string otherPar = "", IStream textDefinition = null);

        [DispId((int)ControlMethods.GetParams)]
        string GetParams();

        [DispId((int)ControlMethods.PushButton)]
        void PushButton(string buttonType);

        [DispId((int)ControlMethods.Hide)]
        [Obsolete("Metoda není již implementována.")]
        void Hide();

        [DispId((int)ControlMethods.Show)]
        [Obsolete("Metoda není již implementována.")]
        void Show();

        [DispId((int)ControlMethods.DrawText)]
        void DrawText(IStream textDefinition);

        [DispId((int)ControlProperties.AdvertDbFolder)]
        string AdvertDbFolder { get; set; }

        [DispId((int)ControlProperties.OfflineMode)]
        bool OfflineMode { get; set; }
    }


    /// <summary>
    /// Because this is declared as a pure IDispatch interface, the host receives ButtonClick
    /// through late-bound calls keyed by its dispatch ID.
    /// </summary>
    [ComVisible(true)]
    [Guid("5C9F47E5-0369-4442-9831-58A44C20E999")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IAdvert2ControlEvents
    {
        [DispId((int)ControlEvents.ButtonClick)]
        void ButtonClick(string pressBt);
    }

    #endregion

    public interface IResourceServer : IDisposable
    {
        string[] GetBannerList(string comp);

        string[] GetCompList();

        XmlDocument GetDefFile(string name);

        Bitmap GetBitmap(string file);

        string PrepInfoFile(string file, ResourceServer srvUtil);
    }

    /// <summary>
    /// Adds raw byte lookup by key; code that holds an IResourceServer can test for this interface
    /// to use it.
    /// </summary>
    public interface IResourceServer_v2 : IResourceServer
    {
        byte[] GetSrcFromDb(string key);
    }

    [ComVisible(false)]
    public interface IBannerControl
    {
        string AdvertDbFolder
        {
            get;
            set;
        }

        bool OfflineMode
        {
            get;
            set;
        }

        Cursor Cursor
        {
            set;
        }

        int Height
        {
            get;
        }

        Size Size
        {
            get;
        }


        int Width
        {
            get;
        }

        void ButtonAction(Button bt);

        Graphics CreateGraphics();
    }

}
