/*
 * Keeps a bindable list that can be sorted by one item property through the standard IBindingList
 * sorting calls. ApplySortCore pairs each item with its position, sorts the pairs and refills the
 * list, so items with equal keys keep their relative order. The Sort string property parses text
 * such as "Prop DESC" into a property descriptor and direction and routes it through ApplySort.
 * FillFromArray replaces the contents and reapplies the current sort, raising a single Reset
 * notification. The IComponent members only store a Site and raise Disposed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections;
using System.Text.RegularExpressions;
using System.Runtime.InteropServices;

namespace VALVIVEX.Tools.Collections
{
  /// <summary>
  /// Public functions of <see cref="SortedCollection&lt;T&gt;"/>.
  /// </summary>
  [ClassInterface(ClassInterfaceType.None)]
  [ComVisible(false)]
  public class SortedCollection<T> : BindingList<T>, IComponent, IDisposable
  {
    #region public API
    /// <summary>
    /// Specifies order of sorting. Property name may be delimited by ASC or DESC - e.g. "Prop DESC".
    /// </summary>
    /// <value>Specifies order of sorting.</value>
    [DefaultValue("")]
    public string Sort
    {
      // Reads the state back through IBindingList, which returns SortPropertyCore and
      // SortDirectionCore: sorted by Prop descending gives "Prop DESC", ascending gives just
      // "Prop", and unsorted gives an empty string.
      get
      {
        String sort = String.Empty;
        IBindingList ibl = this;
        if (ibl.SortProperty != null)
        {
          sort = ibl.SortProperty.Name;
          if (ibl.SortDirection == ListSortDirection.Descending)
            sort += " DESC";
        }
        return sort;
      }
      set
      {
        PropertyDescriptor sortProperty = null;
        ListSortDirection sortDirection = ListSortDirection.Ascending;
        // A null, empty or whitespace value leaves sortProperty null, so the ApplySort call at the
        // end removes sorting instead of throwing.
        if (value != null)
        {
          value = value.Trim();
          if (value != String.Empty)
          {
            // Accepts one token with no spaces, optionally followed by ASC or DESC, with an
            // optional ENDING suffix, in any letter case; "Prop descending" gives prop "Prop" and
            // dir "desc", while "Prop x" fails and throws.
            string s_ex = @"^\s*(?<prop>\S+)(\s+(?<dir>ASC|DESC)(ENDING)?)?\s*$";
            Match m = Regex.Match(value, s_ex, RegexOptions.IgnoreCase);
            if (!m.Success)
              throw new FormatException(String.Format("Invalid format of sort string: '{0}'", value));
            string propName = m.Result("${prop}");
            // When no direction is given, the dir group does not match and Result yields an empty
            // string, so the StartsWith test below fails and the direction stays Ascending.
            string dir = m.Result("${dir}");
            // The name lookup in PropertyDescriptorCollection is case-sensitive and returns null
            // for an unknown name, which is reported as a FormatException.
            sortProperty = GetItemProperties()[propName];
            if (sortProperty == null)
              throw new FormatException(String.Format("Invalid property '{0}' of sort string: '{1}'", propName, value));
            if (dir.StartsWith("DESC", StringComparison.InvariantCultureIgnoreCase))
              sortDirection = ListSortDirection.Descending;
          }
        }
        ((IBindingList)this).ApplySort(sortProperty, sortDirection);
      }
    }

    #endregion

    #region sorting implementation
    /// <summary>
    /// Provides <see cref="PropertyDescriptor">PropertyDescriptors</see> by which
    /// this <see cref="SortedCollection&lt;T&gt;"/> can be sorted.
    /// </summary>
    /// <returns></returns>
    PropertyDescriptorCollection GetItemProperties()
    {
      // BindingList itself does not implement ITypedList, so this branch applies only when a
      // derived type adds it; otherwise the public properties of T are used.
      ITypedList typedList = this as ITypedList;
      if (typedList != null)
        return typedList.GetItemProperties(null);
      return TypeDescriptor.GetProperties(typeof(T));
    }

    /// <summary>
    /// Gets a value indicating whether the collection supports sorting. Always returns true.
    /// </summary>
    /// <value><c>true</c></value>
    protected override bool SupportsSortingCore
    {
      // Returning true lets bound grids offer column sorting and makes ApplySort reach
      // ApplySortCore.
      get { return true; }
    }

    /// <summary>
    /// Stores the sorting property.
    /// </summary>
    /// <value>null = no sorting</value>
    private PropertyDescriptor _sortProperty = null;

    /// <summary>
    /// Provides info about <see cref="PropertyDescriptor">PropetyDescriptor</see> by which
    /// this <see cref="SortedCollection&lt;T&gt;"/> is actually sorted.
    /// </summary>
    /// <value>
    /// <see cref="PropertyDescriptor">PropetyDescriptor</see> by which
    /// this <see cref="SortedCollection&lt;T&gt;"/> is actually sorted.
    /// </value>
    protected override PropertyDescriptor SortPropertyCore
    {
      get { return _sortProperty; }
    }

    /// <summary>
    /// Stores the sorting direction.
    /// </summary>
    /// <value>Ascending</value>
    private ListSortDirection _sortDirection = ListSortDirection.Ascending;

    /// <summary>
    /// Provides info about direction of sorting of the <see cref="SortedCollection&lt;T&gt;"/>. 
    /// </summary>
    /// <value>
    /// <see cref="ListSortDirection">ListSortDirection</see> value, which specifies
    /// whether the collection is sorted in ascending or descending order.</value>
    protected override ListSortDirection SortDirectionCore
    {
      get { return _sortDirection; }
    }

    /// <summary>
    /// Provides info about current sorting state of the <see cref="SortedCollection&lt;T&gt;"/>.
    /// </summary>
    /// <value><c>true</c> if colleciton is sortoed; <c>false</c>otherwise.</value>
    protected override bool IsSortedCore
    {
      get { return _sortProperty != null; }
    }

    /// <summary>
    /// Turns off any previous sorting of the <see cref="SortedCollection&lt;T&gt;"/>.
    /// </summary>
    protected override void RemoveSortCore()
    {
      // Only forgets the criteria; the items keep their current order and no ListChanged event is
      // raised here.
      _sortProperty = null;
    }

    /// <summary>
    /// Sorts the items of the <see cref="SortedCollection&lt;T&gt;"/>
    /// based on the specified settings.
    /// </summary>
    /// <param name="prop"><see cref="PropertyDescriptor">PropetyDescriptor,</see> by which
    /// the collection should be sorted. Specify null to remove sorting.</param>
    /// <param name="direction"><see cref="ListSortDirection">ListSortDirection</see> value,
    /// which specifies whether the collection should be sorted in ascending or descending order.</param>
    protected override void ApplySortCore(PropertyDescriptor prop,
        ListSortDirection direction)
    {
      // Passing null removes sorting without reordering anything, which is how the Sort setter
      // clears sorting.
      if (prop == null)
      {
        RemoveSortCore();
        return;
      }
      //create a structure array to determine original order of items
      ItemStructure[] itemsArray = new ItemStructure[this.Items.Count];
      // The original index is stored with each item because Array.Sort is not stable; the index is
      // used below to break ties.
      for (int i = 0; i < itemsArray.Length; i++)
        itemsArray[i] = new ItemStructure(i, this.Items[i]);
      //implementation of comparison of two items
      Comparison<ItemStructure> comparison = 
        delegate(ItemStructure x, ItemStructure y)
        {
          // CompareItems always compares in ascending sense; the direction is applied afterwards.
          int result = CompareItems((T)x.value, (T)y.value, prop);
          // Descending negates the result: values 3 and 5 give a negative result ascending, and
          // descending turns it positive so 5 comes first. Ties are still broken by original index
          // in ascending order, in both directions.
          result = direction == ListSortDirection.Ascending ? result : -result;
          //if x and y are equal, sort by relative position
          if (result == 0)
            result = x.orgIndex.CompareTo(y.orgIndex);
          return result;
        };
      //sort array using this Comparison<ItemStructure> delegate
      Array.Sort<ItemStructure>(itemsArray, comparison);
      // Notifications are switched off so that Clear and each Add do not fire per-item events; the
      // finally block restores the flag even if refilling throws.
      bool oldRaiseListChangedEvents = RaiseListChangedEvents;
      try
      {
        RaiseListChangedEvents = false;
        //repopulate in sorted order
        Items.Clear();
        // The items are written back into the same inner list, so the list keeps its identity and
        // only the order changes.
        for (int i = 0; i < itemsArray.Length; i++)
          Items.Add((T)itemsArray[i].value);
      }
      finally
      {
        RaiseListChangedEvents = oldRaiseListChangedEvents;
      }
      //store sorting criteria
      _sortProperty = prop;
      // The criteria are stored only after a successful reorder; if a comparison throws, the
      // previous criteria stay in place.
      _sortDirection = direction;
      // Raise a listChanged event to indicate default view has changed.
      if (RaiseListChangedEvents)
        OnListChanged(new ListChangedEventArgs(ListChangedType.Reset, 0));
    }

    /// <summary>
    /// Structure to hold item value and original order.
    /// </summary>
    struct ItemStructure
    {
      /// <summary>
      /// Position of the item before this sort, used only as the tie-breaker.
      /// </summary>
      public int orgIndex;
      public Object value;

      /// <summary>
      /// Initializes a new instance of the <see cref="ItemStructure"/> struct.
      /// </summary>
      /// <param name="orgIndex">Original position.</param>
      /// <param name="value">Item value.</param>
      public ItemStructure(int orgIndex, Object value)
      {
        this.value = value;
        this.orgIndex = orgIndex;
      }
    }

    /// <summary>
    /// Compares the two values to determine which should appear first in ascending sorting.
    /// </summary>
    /// <param name="x">Value of first item.</param>
    /// <param name="y">Value of second item.</param>
    /// <param name="prop">Property used for sorting.</param>
    /// <returns>
    /// <table>
    /// <tr><td>value</td><td>meaning</td></tr>
    /// <tr><td>less than zero</td><td>x should appear before y</td></tr>
    /// <tr><td>equal zero</td><td>x is equal to y</td></tr>
    /// <tr><td>greate than zero</td><td>y should appear before x</td></tr>
    /// </table>
    /// </returns>
    private static int CompareItems(T x, T y, PropertyDescriptor prop)
    {
      // Null items sort before non-null ones, and two nulls are equal; property values below
      // follow the same rule, so ascending order puts nulls first.
      if (x == null)
      {
        if (y == null)
          return 0;
        return -1;
      }
      if (y == null)
        return 1;
      Object valueX = prop.GetValue(x);
      Object valueY = prop.GetValue(y);
      if (valueX == null)
      {
        if (valueY == null)
          return 0;
        else
          return -1;
      }
      if (valueY == null)
        return 1;
      // Values that implement IComparable compare directly; anything else is compared by its
      // ToString text with the culture-sensitive string comparison, so 10 and 9 as text would put
      // "10" first.
      IComparable icValX = valueX as IComparable;
      if (icValX != null)
        return icValX.CompareTo(valueY);
      return valueX.ToString().CompareTo(valueY.ToString());
    }
    #endregion

    #region IComponent Members

    /// <summary>
    /// This private backing event is raised only from Dispose.
    /// </summary>
    private event EventHandler _disposed;
    event EventHandler IComponent.Disposed
    {
      add { _disposed += value; }
      remove { _disposed -= value; }
    }

    /// <summary>
    /// The site is only stored and returned; nothing else in this class reads it.
    /// </summary>
    private ISite _site;
    ISite IComponent.Site
    {
      get { return _site; }
      set { _site = value; }
    }

    #endregion

    #region IDisposable Members
    /// <summary>
    /// Disposing only notifies Disposed subscribers; the items and sort criteria stay intact.
    /// </summary>
    void IDisposable.Dispose()
    {
      OnDisposed(EventArgs.Empty);
    }

    private void OnDisposed(EventArgs e)
    {
      if (_disposed != null)
        _disposed(this, e);
    }
    #endregion

    #region bound data filling
    /// <summary>
    /// Fills the <see cref="SortedCollection&lt;T&gt;"/>
    /// with a contents of the specified variable of array type.
    /// </summary>
    /// <param name="records">
    /// Enumerable variable of type implementing <see cref="IEnumerable&lt;T&gt;"/>
    /// interface.
    /// </param>
    public void FillFromArray(IEnumerable<T> records)
    {
      // A null source throws before the current contents are touched.
      if (records == null)
        throw new ArgumentNullException("records");
      // Events stay off for the whole refill, so the Reset that ApplySortCore would raise is
      // suppressed as well, and the single Reset after the finally block covers both the refill
      // and the resort.
      bool oldRaiseListChangedEvents = RaiseListChangedEvents;
      try
      {
        RaiseListChangedEvents = false;
        Clear();
        foreach (T r in records)
          Add(r);
        IBindingList ibl = this;
        // The new items arrive in source order, so an existing sort is reapplied with the same
        // property and direction to keep the view sorted.
        if (ibl.IsSorted)
          ibl.ApplySort(ibl.SortProperty, ibl.SortDirection);
      }
      finally
      {
        RaiseListChangedEvents = oldRaiseListChangedEvents;
      }
      if (RaiseListChangedEvents)
        OnListChanged(new ListChangedEventArgs(ListChangedType.Reset, 0)); 
    }
    #endregion
  }
}
