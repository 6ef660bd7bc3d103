/*
 * Adds an extension method that searches an exception and its chain of inner exceptions for the
 * first one of a requested type.
 */
using valvivex.eNeschopenka.logger;
using System;
using System.Runtime.InteropServices;

namespace valvivex.eNeschopenka.Helpers
{
    /// <summary>
    /// Statická třída rozšiřující Exception
    /// </summary>
    [ComVisible(false)]
    [Guid("DD113736-499F-4F68-9A97-8E76BA4C498C")]
    public static class ExceptionHelper
    {
        /// <summary>
        /// Checks ex itself first and matches subclasses of T too; returns null when ex is null or
        /// nothing in the InnerException chain matches.
        /// </summary>
        public static T GetException<T>(this Exception ex) where T : Exception
        {
            for (var currentEx = ex; currentEx != null; currentEx = currentEx.InnerException)
            {
                if (currentEx is T specificEx)
                {
                    return specificEx;
                }
            }

            return null;
        }
    }
}
