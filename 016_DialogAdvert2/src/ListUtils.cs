using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Dialog.Advert2
{
    [ComVisible (false)]
    public static class ListUtils
	{
        /// <summary>
        /// Try to add to a list string.
        /// </summary>
        /// <param name="list">Working list.</param>
        /// <param name="value">New value.</param>
        public static void TryAdd(this List<string> list, string value)
        {
            if (null == list)
            {
                list = new List<string>();
            }

            if (null == value) return;

            if (false == list.Contains(value))
            {
                list.Add(value);
            }
        }
    }
}
