/*
 * Something that reports progress messages while a long action runs; the wait forms show them.
 */
using System;

namespace VALVIVEX.Tools.UI.Common
{
    public interface IProgressProvider
    {
        event ProgressMessageEventHandler ProgressMessage;
    }
}
