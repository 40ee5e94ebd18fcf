// Stand-in for the styles library's control helpers (outside code).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace Components.UI.Styles
{
    public static class ControlsHelper
    {
        /// <summary>Ordinal (case-sensitive) comparison of two strings.</summary>
        public static bool FastEquals(this string a, string b)
        {
            return string.Equals(a, b, System.StringComparison.Ordinal);
        }

        public static bool FastNotEquals(this string a, string b)
        {
            return !FastEquals(a, b);
        }

        /// <summary>The digits of the text as a number ("span2" gives 2); 0 when it has none.</summary>
        public static int ExtractNumbersAsInt(this string text)
        {
            int value;
            return int.TryParse(new string((text ?? string.Empty).Where(char.IsDigit).ToArray()), out value) ? value : 0;
        }

        /// <summary>The value as an integer; 0 when it is not one.</summary>
        public static int ToInteger(object value)
        {
            int result;
            return value != null && int.TryParse(Convert.ToString(value, CultureInfo.InvariantCulture), NumberStyles.Integer, CultureInfo.InvariantCulture, out result) ? result : 0;
        }

        /// <summary>The text without the prefix, when it starts with it.</summary>
        public static string RemoveStrFromBeginning(string text, string prefix)
        {
            return text != null && prefix != null && text.StartsWith(prefix, StringComparison.Ordinal) ? text.Substring(prefix.Length) : text;
        }

        public static string RemoveWhitespace(this string text)
        {
            return new string((text ?? string.Empty).Where(c => !char.IsWhiteSpace(c)).ToArray());
        }

        public static bool IsKeyValuePairNotDefault<TKey, TValue>(this KeyValuePair<TKey, TValue> pair)
        {
            return !EqualityComparer<TKey>.Default.Equals(pair.Key, default(TKey));
        }

        public static void AddOrUpdate<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, TValue value)
        {
            dictionary[key] = value;
        }

        private static DependencyObject Parent(DependencyObject child)
        {
            return child is Visual || child is System.Windows.Media.Media3D.Visual3D
                ? VisualTreeHelper.GetParent(child) ?? LogicalTreeHelper.GetParent(child)
                : LogicalTreeHelper.GetParent(child);
        }

        /// <summary>The nearest ancestor (visual, else logical) of the type; null when there is none.</summary>
        public static T FindSpecificParent<T>(DependencyObject child) where T : DependencyObject
        {
            for (var parent = child == null ? null : Parent(child); parent != null; parent = Parent(parent))
                if (parent is T found)
                    return found;
            return null;
        }

        public static T FindSpecificVisualParent<T>(DependencyObject child) where T : DependencyObject
        {
            for (var parent = child == null ? null : VisualTreeHelper.GetParent(child); parent != null; parent = VisualTreeHelper.GetParent(parent))
                if (parent is T found)
                    return found;
            return null;
        }

        /// <summary>Runs the action on the element itself or its nearest ancestor of the type, if any.</summary>
        public static void FindSpecificParentIncludingSelfAndDoAction<T>(DependencyObject element, Action<T> action) where T : DependencyObject
        {
            var target = element as T ?? FindSpecificParent<T>(element);
            if (target != null)
                action(target);
        }

        /// <summary>The first visual descendant of the type (depth first); null when there is none.</summary>
        public static T FindDeepVisualChild<T>(DependencyObject parent) where T : DependencyObject
        {
            return parent == null ? null : FindAllChildren<T>(parent).FirstOrDefault();
        }

        /// <summary>Every visual descendant of the type, depth first.</summary>
        public static IEnumerable<T> FindAllChildren<T>(this DependencyObject parent) where T : DependencyObject
        {
            int count = parent is Visual ? VisualTreeHelper.GetChildrenCount(parent) : 0;
            for (int i = 0; i < count; i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                if (child is T found)
                    yield return found;
                foreach (var descendant in FindAllChildren<T>(child))
                    yield return descendant;
            }
        }
    
        /// <summary>Runs the action on the nearest ancestor of the type, looking through templated parents too.</summary>
        public static void FindSpecificParentOrTemplatedParentAndDoAction<T>(this FrameworkElement element, Action<T> action) where T : DependencyObject
        {
            for (DependencyObject current = element; current != null;)
            {
                if (current != element && current is T found)
                {
                    action(found);
                    return;
                }
                current = (current as FrameworkElement)?.TemplatedParent ?? Parent(current);
            }
        }
}
}
