using System;

namespace SellaRo.Assets.Scripts.Common
{
    public static class EnumExtensions
    {
        /// <summary>
        /// The attribute of type T on the enum value's member, or null when it has none.
        /// </summary>
        public static T GetAttributeOfType<T>(this Enum enumValue) where T : Attribute
        {
            var member = enumValue.GetType().GetMember(enumValue.ToString())[0];
            return (T) Attribute.GetCustomAttribute(member, typeof(T));
        }
    }
}
