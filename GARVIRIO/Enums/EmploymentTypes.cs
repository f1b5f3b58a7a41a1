using System;
using System.ComponentModel;
using System.Reflection;

namespace GARVIRIO.Enums
{
    /// <summary>
    /// Employment types as the back end writes them in UserModel.EmploymentType.
    /// </summary>
    public enum EmploymentTypes
    {
        [Description("Benefits")]
        Benefits
    }

    public static class EnumExtensions
    {
        /// <summary>
        /// The value's [Description], or its name when it has none.
        /// </summary>
        public static string GetDescription(this Enum value)
        {
            var field = value.GetType().GetField(value.ToString());
            var attribute = field?.GetCustomAttribute<DescriptionAttribute>();
            return attribute?.Description ?? value.ToString();
        }
    }
}
