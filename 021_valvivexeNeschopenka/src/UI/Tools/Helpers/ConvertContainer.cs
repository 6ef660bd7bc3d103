/*
 * Resolves a converter from a new container and exposes it only if it implements IConverter_v1;
 * otherwise StreamHelper stays null.
 */
using valvivex.lib;
using valvivex.lib.Converters;
using System;

namespace valvivex.eNeschopenka.UI.Tools.Helpers
{
    [System.Runtime.InteropServices.ComVisible(false)]
    class ConvertContainer : IDisposable
    {
        public IConverter_v1 StreamHelper { get; set; }
        public bool Disposing { get; private set; }

        public ConvertContainer()
        {
            IConverter_v1 converter = new ValvivexContainer().Resolve<IConverter>() as IConverter_v1;
            if (converter != null)
                StreamHelper = converter;
        }

        public void Dispose()
        {
            // The flag makes Dispose run once, so the converter is disposed on the first call
            // only.
            if (Disposing)
                return;
            Disposing = true;
            if (StreamHelper != null)
                ((IDisposable)StreamHelper).Dispose();
        }
    }
}
