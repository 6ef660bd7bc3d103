/*
 * Exposes one object of type T as a fixed one-item list, so Windows Forms data binding can bind
 * controls to it. The list always has a Count of 1, and index 0 is the object; adding, removing,
 * sorting and searching throw NotSupportedException. Replacing the object through InternalObject
 * raises ListChanged as ItemChanged at index 0, and so does a PropertyChanged from an object that
 * implements INotifyPropertyChanged. Bound controls then refresh.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

using VALVIVEX.Tools.UI;

namespace VALVIVEX.Tools.UI.Common
{
    public class BindableComponent<T> 
        : Component
        , IBindingList
        , IRaiseItemChangedEvents 
        where T : new()
    {
        private T _item;
        /// <summary>
        /// Returned as SyncRoot. IsSynchronized is false, so callers must lock on it themselves.
        /// </summary>
        private volatile object _syncRoot = new object();

        public BindableComponent()
        {
            // A fresh T from its parameterless constructor, so the list is never empty.
            _item = new T();
            var npc = _item as INotifyPropertyChanged;
            if (npc != null)
            {
                npc.PropertyChanged += new PropertyChangedEventHandler(Item_PropertyChanged);
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public T InternalObject
        {
            get
            {
                return _item;
            }
            set
            {
                // Null is rejected because the list always holds exactly one item.
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                // Reference comparison; assigning the same instance does nothing. The handler
                // moves from the old object to the new one, so only the current object can raise
                // changes.
                if ((object)InternalObject != (object)value)
                {
                    var npc = InternalObject as INotifyPropertyChanged;
                    if (npc != null)
                    {
                        npc.PropertyChanged -= new PropertyChangedEventHandler(Item_PropertyChanged);
                    }
                    _item = value;
                    npc = InternalObject as INotifyPropertyChanged;
                    if (npc != null)
                    {
                        npc.PropertyChanged += new PropertyChangedEventHandler(Item_PropertyChanged);
                    }
                    // Index 0 because the object is the only entry.
                    OnListChanged(new ListChangedEventArgs(ListChangedType.ItemChanged, 0));
                }
            }
        }

        private void Item_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnListChanged(new ListChangedEventArgs(ListChangedType.ItemChanged, 0));
        }

        #region IBindingList Implementation

        /// <summary>
        /// Editing is allowed, but the list cannot grow or shrink.
        /// </summary>
        bool IBindingList.AllowEdit
        {
            get
            {
                return true;
            }
        }

        bool IBindingList.AllowNew
        {
            get
            {
                return false;
            }
        }

        bool IBindingList.AllowRemove
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Sorting is unsupported, so the sort-state getters throw instead of reporting a value.
        /// </summary>
        bool IBindingList.IsSorted
        {
            get
            {
                throw new NotSupportedException();
            }
        }

        ListSortDirection IBindingList.SortDirection
        {
            get
            {
                throw new NotSupportedException();
            }
        }

        PropertyDescriptor IBindingList.SortProperty
        {
            get
            {
                throw new NotSupportedException();
            }
        }

        bool IBindingList.SupportsChangeNotification
        {
            get
            {
                return true;
            }
        }

        bool IBindingList.SupportsSearching
        {
            get
            {
                return false;
            }
        }

        bool IBindingList.SupportsSorting
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Index requests are accepted and ignored, since the list offers no searching.
        /// </summary>
        void IBindingList.AddIndex(PropertyDescriptor property)
        {
        }

        object IBindingList.AddNew()
        {
            throw new NotSupportedException();
        }

        void IBindingList.ApplySort(PropertyDescriptor property, ListSortDirection direction)
        {
            throw new NotSupportedException();
        }

        int IBindingList.Find(PropertyDescriptor property, object key)
        {
            throw new NotSupportedException();
        }

        void IBindingList.RemoveIndex(PropertyDescriptor property)
        {
        }

        void IBindingList.RemoveSort()
        {
            throw new NotSupportedException();
        }
        public virtual event ListChangedEventHandler ListChanged;

        protected virtual void OnListChanged(ListChangedEventArgs e)
        {
            if (ListChanged != null)
            {
                ListChanged(this, e);
            }
        }

        bool IList.IsFixedSize
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Read-only and fixed-size describe the list's shape; the single item can still be
        /// replaced through the indexer.
        /// </summary>
        bool IList.IsReadOnly
        {
            get
            {
                return true;
            }
        }

        object IList.this[int index]
        {
            get
            {
                if (index != 0)
                {
                    throw new ArgumentOutOfRangeException("index");
                }
                return InternalObject;
            }
            set
            {
                if (index != 0)
                {
                    throw new ArgumentOutOfRangeException("index");
                }
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                // The cast throws when value is not a T. Replacement goes through InternalObject,
                // so handlers are moved and ListChanged is raised.
                InternalObject = (T)value;
            }
        }

        int IList.Add(object value)
        {
            throw new NotSupportedException();
        }

        void IList.Clear()
        {
            throw new NotSupportedException();
        }

        bool IList.Contains(object value)
        {
            // Contains and IndexOf use reference equality, so an equal but distinct object is not
            // found.
            return (object)value == (object)InternalObject;
        }

        int IList.IndexOf(object value)
        {
            if (value != (object)InternalObject)
            {
                return -1;
            }
            return 0;
        }

        void IList.Insert(int index, object value)
        {
            throw new NotSupportedException();
        }

        void IList.Remove(object value)
        {
            throw new NotSupportedException();
        }

        void IList.RemoveAt(int index)
        {
            throw new NotSupportedException();
        }


        void ICollection.CopyTo(Array array, int index)
        {
            // Copies the single item into array at position index.
            Array.Copy(new object[] { InternalObject },0, array, index, 1);
        }

        int ICollection.Count
        {
            get
            {
                return 1;
            }
        }

        object ICollection.SyncRoot
        {
            get
            {
                return _syncRoot;
            }
        }

        bool ICollection.IsSynchronized
        {
            get
            {
                return false;
            }
        }

        IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            yield return InternalObject;
        }
        #endregion

        public bool RaisesItemChangedEvents
        {
            get
            {
                // True only when T implements INotifyPropertyChanged, which is the case where
                // edits to the item are forwarded as ItemChanged.
                return typeof(INotifyPropertyChanged).IsAssignableFrom(typeof(T));
            }
        }
    }
}
