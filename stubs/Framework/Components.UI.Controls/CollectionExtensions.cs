// Stand-in for the controls library's collection and XML helpers (outside code).
using System;
using System.ComponentModel;
using System.Xml.Linq;

namespace Components.UI.Controls
{
    public static class CollectionExtensions
    {
        /// <summary>The attribute converted to T; default(T) when it is missing or does not convert.</summary>
        public static T GetValueFromAttribute<T>(this XElement element, string name)
        {
            T value = default(T);
            element.TryGetValueFromAttribute(name, ref value);
            return value;
        }

        /// <summary>Converts the attribute into value; false, value unchanged, when it is missing or does not convert.</summary>
        public static bool TryGetValueFromAttribute<T>(this XElement element, string name, ref T value)
        {
            var attribute = element?.Attribute(name);
            if (attribute == null)
                return false;
            try
            {
                value = (T)TypeDescriptor.GetConverter(typeof(T)).ConvertFromInvariantString(attribute.Value);
                return true;
            }
            catch (Exception e) when (e is NotSupportedException || e is FormatException || e.InnerException is FormatException)
            {
                return false;
            }
        }
    }
}
