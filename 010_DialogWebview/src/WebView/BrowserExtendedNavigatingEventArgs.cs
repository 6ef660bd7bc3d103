/*
 * The arguments of WebviewControlEx.StartNewWindow: the address of the new window and the target frame; Cancel keeps
 * the window from opening.
 */
using System;
using System.ComponentModel;

namespace WebView
{
    public class BrowserExtendedNavigatingEventArgs : CancelEventArgs
    {
        public BrowserExtendedNavigatingEventArgs(Uri url, string frame)
        {
            Url = url;
            Frame = frame;
        }

        public Uri Url { get; }

        public string Frame { get; }

        public override string ToString()
        {
            return $"Url={Url}, Frame={Frame}, Cancel={Cancel}";
        }
    }
}
