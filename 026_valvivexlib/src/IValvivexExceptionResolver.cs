using System;
using System.Diagnostics;

namespace valvivex.lib
{
    /// <summary>
    /// Tells the user of an error that nobody caught (ValvivexContainer.FailException hands errors here).
    /// </summary>
    public interface IValvivexExceptionResolver
    {
        void FailException(Exception ex, string detailMessage, StackTrace sourceStack, string[] trackLines, object dlgOwner);
    }
}
