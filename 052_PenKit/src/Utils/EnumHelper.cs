/*
 * Reads an attribute of type T from the enum member that matches a value, and returns null when
 * there is none or when reflection fails.
 */
using PenUtils;
using System;
using System.Linq;

namespace PenKit.Utils
{
    public static class EnumHelper
    {
        public static T GetAttribute<T>(this Enum enumVal) where T : Attribute
        {
            try
            {
                // The member is looked up by the value's name, so a value with no named member,
                // such as an undefined number, yields null; inherited attributes are not searched.
                var member = enumVal.GetType().GetMember(enumVal.ToString()).FirstOrDefault();
                return member?.GetCustomAttributes(typeof(T), false).OfType<T>().FirstOrDefault();
            }
            catch (Exception ex)
            {
                Logger.LoggerError($"{ex.GetType().Name} thrown while getting attribute {typeof(T)}" +
                    $" from enum {enumVal}, exception message:\n{ex.Message}");
                return null;
            }
        }
    }
}
