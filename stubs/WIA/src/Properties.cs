// Stand-in for WIA.Properties and WIA.Property (Windows Image Acquisition): a property by id and name with its value.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace WIA
{
    public class Properties : IEnumerable
    {
        private readonly List<Property> _properties;

        internal Properties(params Property[] properties)
        {
            _properties = new List<Property>(properties);
        }

        public int Count => _properties.Count;

        /// <summary>By name, or one-based by number, as in WIA.</summary>
        public Property this[object index]
        {
            get
            {
                if (index is int i) return _properties[i - 1];
                string name = Convert.ToString(index);
                return _properties.FirstOrDefault(p => p.Name == name || p.PropertyID.ToString() == name)
                    ?? throw new ArgumentException("No property " + name);
            }
        }

        public IEnumerator GetEnumerator() => _properties.GetEnumerator();
    }

    public class Property
    {
        private object _value;

        internal Property(int id, string name, object value)
        {
            PropertyID = id;
            Name = name;
            _value = value;
        }

        public int PropertyID { get; }
        public string Name { get; }

        public virtual object Value
        {
            get { return _value; }
            set { _value = value; }
        }
    }
}
