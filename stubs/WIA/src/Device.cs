// Stand-in for WIA.Device, WIA.Items and WIA.Item (Windows Image Acquisition): the stand-in scanner with its one item
// (the scanning bed or feeder) and their WIA properties.
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace WIA
{
    public class Device
    {
        internal Device()
        {
            Properties = new Properties(
                new Property(7, "Name", "Skener " + Path.GetFileName(Scanner.Source)),
                new DocumentHandlingProperty(3087, "Document Handling Status", () => Scanner.HasFeeder && Scanner.Feeder.Count > 0 ? 1 : 0),
                new DocumentHandlingProperty(3088, "Document Handling Capabilities", () => Scanner.HasFeeder ? 1 : 0));
            Items = new Items(new Item());
        }

        public Properties Properties { get; }
        public Items Items { get; }
    }

    public class Items : IEnumerable
    {
        private readonly List<Item> _items;

        internal Items(params Item[] items)
        {
            _items = new List<Item>(items);
        }

        public int Count => _items.Count;

        /// <summary>One-based, as in WIA.</summary>
        public Item this[int index] => _items[index - 1];

        public IEnumerator GetEnumerator() => _items.GetEnumerator();
    }

    public class Item
    {
        internal Item()
        {
            Properties = new Properties(
                new Property(6146, "Current Intent", 0),
                new Property(6147, "Horizontal Resolution", 300),
                new Property(6148, "Vertical Resolution", 300),
                new Property(6149, "Horizontal Start Position", 0),
                new Property(6150, "Vertical Start Position", 0),
                new Property(6151, "Horizontal Extent", 2480),
                new Property(6152, "Vertical Extent", 3508),
                new Property(6154, "Brightness", 0),
                new Property(6155, "Contrast", 0),
                new Property(4103, "Data Type", 3),
                new Property(3097, "Page Size", 0));
        }

        public Properties Properties { get; }
    }

    internal class DocumentHandlingProperty : Property
    {
        private readonly System.Func<int> _read;

        internal DocumentHandlingProperty(int id, string name, System.Func<int> read) : base(id, name, 0)
        {
            _read = read;
        }

        public override object Value
        {
            get { return _read(); }
            set { }
        }
    }
}
