using System;
using System.Diagnostics;

namespace valvivex.lib
{
    /// <summary>
    /// An error resolver that also takes the licence serial number and the product.
    /// </summary>
    public interface IValvivexG2ErrorResolver : IValvivexExceptionResolver
    {
        void FailException2(Exception ex, string detailMessage, StackTrace sourceStack, string[] trackLines, object dlgOwner, string serialNo, string product);
    }
}
