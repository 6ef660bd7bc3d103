/*
 * Reads the DisplayAttribute placed on an enum member and exposes its values through extension
 * methods. Each accessor returns null when the member has no such attribute.
 */
using valvivex.eNeschopenka.logger;
using System;
using System.Resources;

namespace valvivex.eNeschopenka.UI.Tools.Helpers
{
    using System.ComponentModel.DataAnnotations;
    using System.Reflection;

    /// <summary>
    /// GetAttribute finds the field by the value's ToString name. A value that is not itself a
    /// defined member, such as an undefined number or an undeclared flag combination, has no
    /// matching field. GetField then returns null and GetCustomAttribute throws
    /// ArgumentNullException. The Get methods of DisplayAttribute return localized text when its
    /// ResourceType is set.
    /// </summary>
    internal static class EnumDisplayAttrExtensions
    {
        // Get the DisplayAttribute
        public static DisplayAttribute GetAttribute(this Enum value) =>
            value.GetType().
                    GetField(value.ToString()).
                        GetCustomAttribute<DisplayAttribute>();

        // Return the Name
        public static string DisplayName(this Enum value) =>
                GetAttribute(value)?.GetName();

        // Return the Short Name
        public static string ShortName(this Enum value) =>
            GetAttribute(value)?.GetShortName();

        // Return the Description
        public static string Description(this Enum value) =>
            GetAttribute(value)?.GetDescription();

        // Return the Prompt
        public static string Prompt(this Enum value) =>
            GetAttribute(value)?.GetPrompt();

        // Return the GroupName
        public static string GroupName(this Enum value) =>
            GetAttribute(value)?.GetGroupName();

        // Return the Order
        public static int? Order(this Enum value) =>
            GetAttribute(value)?.GetOrder();

        // Return the AutoGenerateFilter
        public static bool? AutoGenerateFilter(this Enum value) =>
            GetAttribute(value)?.GetAutoGenerateFilter();

        // Return the AutoGenerateField
        public static bool? AutoGenerateField(this Enum value) =>
            GetAttribute(value)?.GetAutoGenerateField();

    }

}
