/*
 * Fills a list view with shell locations. Each item carries its ShellInfo in Tag and has an icon
 * in a shared small image list, keyed by the item's display name. When the control is created
 * outside design mode it shows Desktop, Computer and Network. Navigate then appends one more item
 * for a chosen path and records it as the current root, which Root and Path report.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.IO;
using System.Drawing;
using Microsoft.WindowsAPICodePack.Shell;

namespace DocumentServer.Import
{
    /// <summary>
    /// Dědí ListView 
    /// </summary>
    [Guid("FF2C656D-CC8F-3D58-93A8-E880F54CDF1C")]
    public class _ShellListView : ListView
    {
        /// <summary>
        /// Current root set by Navigate; it stays null until then, and Root substitutes the
        /// Desktop.
        /// </summary>
        private ShellInfo _root;

        /// <summary>
        /// Path do aktuální složky
        /// </summary>
        public string Path
        {
            get { return this.Root.Path; }
        }
        /// <summary>
        /// Kořenový uzel
        /// </summary>
        public ShellInfo Root 
        { 
              get
              {
                  // While no root has been set, a new Desktop ShellInfo is built on each read and
                  // not stored, so Path reports the Desktop path before the first Navigate.
                  ShellInfo sh = this._root;
                  if (sh== null)
                      sh = new ShellInfo(KnownFolders.Desktop);
                  return sh;
              }
        }
        /// <summary>
        /// Naviguj na path, vytvoří položku a doplní imglist
        /// </summary>
        /// <param name="path"> path kam se má dostat nebo "" pro Desktop</param>
        public void Navigate(string path= null)
        {
            // Null and "" both mean the Desktop; any other string is passed to the ShellInfo
            // constructor as a path.
            if (path == null) path = "";
            ShellInfo shi;
            if (path == "")
                shi = new ShellInfo(KnownFolders.Desktop);
            else
                shi = new ShellInfo(path);
            this._root = shi;
            // The new item is appended; existing items, including the three added in
            // OnCreateControl, stay in the list.
            this.Items.Add(this._create_node(shi));
        }
        /// <summary>
        /// Vytvoří komponent
        /// </summary>
        protected override void OnCreateControl()
        {
            base.OnCreateControl();
            this.Groups.Clear();
            // Skipped in the designer so no shell lookups run there; clearing the groups happens
            // in both cases.
            if (!this.DesignMode)
            {
                this.View = View.List;
                ListViewItem nod;
                nod = this._create_node(new ShellInfo(KnownFolders.Desktop));
                this.Items.Add(nod);
                nod = this._create_node(new ShellInfo(KnownFolders.Computer));
                this.Items.Add(nod);
                nod = this._create_node(new ShellInfo(KnownFolders.Network));
                this.Items.Add(nod);
            }

        }
        /// <summary>
        /// Vytvoří položku
        /// </summary>
        /// <param name="shi">Složka</param>
        /// <returns></returns>
        private ListViewItem _create_node(ShellInfo shi= null)
        {
            if (shi == null) shi = new ShellInfo(KnownFolders.Desktop);
            ListViewItem nod = new ListViewItem();
            nod.Tag = shi;
            nod.Text = shi.GetDisplayName(DisplayNameType.Default);
            //zde je třeba inicializovat imagelist
            if (this.SmallImageList == null)
            {
                SmallImageList = new ImageList();
                SmallImageList.ColorDepth= ColorDepth.Depth32Bit;
                SmallImageList.ImageSize = new Size(20, 20);
            }

            // The icon is stored under the display name, which also becomes the item's ImageKey,
            // so items with equal names share one key.
            string key = nod.Text;
            nod.ImageKey = nod.Text;
            this.SmallImageList.Images.Add(key, shi.Icon);
            return nod;
        }
    }

}
