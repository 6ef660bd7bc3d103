/*
 * Holds one user-facing message with an optional link caption and link target, and the exception
 * behind it; all four values are set only in the constructor and exposed read-only.
 */
using System;

namespace raldezo.Startup
{
    public class Item
    {
        private readonly string link;
        private readonly string linkName;
        private readonly string text;
        private Exception ex;

        /// <summary>
        /// ex defaults to null, so plain status messages carry no exception.
        /// </summary>
        public Item(string text, string linkName, string link, Exception ex = null)
        {
            this.text = text;
            this.linkName = linkName;
            this.link = link;
            this.ex = ex;
        }

        public Exception Exception
        {
            get { return ex; }
        }


        public string Link
        {
            get { return link; }
        }


        public string LinkName
        {
            get { return linkName; }
        }


        public string Text
        {
            get { return text; }
        }


    }
}
