/*
 * Carries a fixed progress message as IProgress; Text and ToString both return the constructor's
 * text unchanged.
 */
using System;
using System.Windows;
using valvivex.lib.CustomerData;
using VALVIVEX.Tools.Alcatraz;

namespace raldezo
{
    public class Progress : IProgress
    {
        string text;

        public Progress(string text)
        {
            this.text = text;
        }

        public string Text
        {
            get { return this.text; }
        }

        public override string ToString()
        {
            return this.text;
        }

    }
}
