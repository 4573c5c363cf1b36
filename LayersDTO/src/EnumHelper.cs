/*
 * Extension method that returns the text of the Description attribute on an enum value. It returns
 * null when the value is not an enum, or when the matching member has no such attribute.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;

namespace LayersDTO
{
    public static class EnumHelper
    {
        /// <summary>
        /// Returns the description from the Description attribute of a (nullable) enum.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="e"></param>
        /// <returns></returns>
        public static string GetDescription<T>(this T e) where T : IConvertible
        {
            if (e is Enum)
            {
                var localType = e.GetType();
                Array values = System.Enum.GetValues(localType);

                // The match is made by integer value. For example, with enum Color { Red = 1 } and
                // e = Color.Red, the match happens at val 1.
                foreach (int val in values)
                {
                    if (val == e.ToInt32(CultureInfo.InvariantCulture))
                    {
                        var memInfo = localType.GetMember(localType.GetEnumName(val));
                        var localDescriptionAttribute = memInfo[0]
                            .GetCustomAttributes(typeof(DescriptionAttribute), false)
                            .FirstOrDefault() as DescriptionAttribute;

                        // Without the attribute the loop just goes on, and the method ends by
                        // returning null.
                        if (localDescriptionAttribute != null)
                        {
                            return localDescriptionAttribute.Description;
                        }
                    }
                }
            }

            return null;
        }
    }
}
