/*
 * Extension helpers in the System namespace covering WPF tree searches, iteration and insertion
 * for several collection types, StringBuilder and XML shortcuts, and an enum bit test. Each method
 * works on its arguments alone, and none keeps state between calls.
 */
#region Imports

using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows;
using System.Windows.Media;
using System.Xml;
using System.Xml.Linq;

#endregion /// Imports

namespace System
{
    public static class Extensions
    {
        /// <summary>
        /// A depth-first search for the outermost descendants of obj that are T. A matching child
        /// is added and not searched further, while any other child is searched recursively. For a
        /// Grid holding a Border that wraps a TextBox, followed by a TextBox, both TextBoxes come
        /// back in child order. sender is only passed along.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public static IEnumerable<T> GetVisualTree<T>(this UIElement sender, DependencyObject obj) where T : UIElement
        {
            List < T > outputRoot = new List<T>();
            int numChildRoot = VisualTreeHelper.GetChildrenCount(obj);
            for (int childRoot = 0; childRoot < numChildRoot; childRoot++)
            {
                DependencyObject v = VisualTreeHelper.GetChild(obj, childRoot);
                if (v != null && v is T)
                {
                    outputRoot.Add(v as T);
                }
                else
                {
                    outputRoot.AddRange(GetVisualTree<T>(sender, v));
                }
            }
            return outputRoot;
        }

        /// <summary>
        /// Finds the nearest ancestor whose type is exactly T, so subclasses do not match. It first
        /// walks the logical tree from obj, returning null if that walk ends without a match. Only
        /// when obj has no logical parent does it read VisualParent by reflection, starting from
        /// sender and jumping to the logical parent at each step where one exists. When obj itself
        /// is exactly T, sender cast to T is returned.
        /// </summary>
        public static T GetVisualParent<T>(this UIElement sender, DependencyObject obj) where T : UIElement
        {
            if (sender != null)
            {
                if (obj.GetType() == typeof(T))
                {
                    return sender as T;
                }

                Type t = typeof(T);

                DependencyObject parent = LogicalTreeHelper.GetParent(obj);
                if (parent != null)
                {
                    while (parent != null && parent.GetType() != t)
                    {
                        parent = LogicalTreeHelper.GetParent(parent);
                    }

                    return parent as T;
                }

                // Visual.VisualParent is protected, hence the NonPublic flag.
                PropertyInfo pInfo = sender.GetType().GetProperty("VisualParent", BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.CreateInstance | BindingFlags.Static | BindingFlags.Instance);
                if (pInfo != null)
                {
                    parent = (DependencyObject)pInfo.GetValue(sender, null);

                    if (parent != null)
                    {
                        DependencyObject tempParent = null;
                        while (parent.GetType() != t)
                        {
                            PropertyInfo pInfo1 = parent.GetType().GetProperty("VisualParent", BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.CreateInstance | BindingFlags.Static | BindingFlags.Instance);

                            if (pInfo1 == null)
                            {
                                break;
                            }

                            parent = (DependencyObject)pInfo1.GetValue(parent, null);
                            if (parent == null)
                            {
                                break;
                            }

                            tempParent = LogicalTreeHelper.GetParent(parent);
                            if (tempParent != null)
                            {
                                parent = tempParent;
                            }

                            if (parent == null)
                            {
                                break;
                            }

                        }
                    }
                }

                return parent as T;
            }
            else
            {
                // A null sender yields null without looking at obj.
                return default(T);
            }
        }

        [System.ComponentModel.Browsable(false)]
        public static bool IsInDesignMode(this DependencyObject sender)
        {
            return System.ComponentModel.DesignerProperties.GetIsInDesignMode(sender);
        }


        /// <summary>
        /// A null collection is a no-op here. The ObservableCollection and array overloads instead
        /// throw through foreach on null.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public static void ForEach<T>(this ReadOnlyCollection<T> collection, Action<T> action)
        {
            if (collection == null)
            {
                return;
            }

            foreach (T j in collection)
            {
                action(j);
            }
        }

        [System.ComponentModel.Browsable(false)]
        public static void ForEach<T>(this ObservableCollection<T> collection, Action<T> action)
        {
            foreach (T j in collection)
            {
                action(j);
            }
        }

        /// <summary>
        /// This reads the last element by index and returns default for a null or empty collection.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public static T LastOrDefault<T>(this ObservableCollection<T> collection)
        {
            if (collection == null || collection.Count < 1)
                return default(T);

            return collection[collection.Count - 1];
        }

        [System.ComponentModel.Browsable(false)]
        public static void ForEach<T>(this T[] collection, Action<T> action)
        {
            foreach (T j in collection)
            {
                action(j);
            }
        }

        [System.ComponentModel.Browsable(false)]
        public static void Clear(this StringBuilder builder)
        {
            // This empties the builder in place, so the same instance stays usable.
            builder.Remove(0, builder.Length);
        }

        [System.ComponentModel.Browsable(false)]
        public static void WriteRaw(this XmlWriter xWriter, StringBuilder sBuilder)
        {
            // The builder's text is written unescaped, so it must already be well-formed XML.
            xWriter.WriteRaw(sBuilder.ToString());
        }

        [System.ComponentModel.Browsable(false)]
        public static bool HasAttribute(this XElement element, string attributeName)
        {
            return element.Attribute(attributeName) != null;
        }

        [System.ComponentModel.Browsable(false)]
        [System.Diagnostics.DebuggerStepThrough]
        public static bool HasElement(this XElement element, string elementName)
        {
            return element.Element(elementName) != null;
        }


        /// <summary>
        /// Items are appended in enumeration order, and a null collection or null items does
        /// nothing.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        [System.Diagnostics.DebuggerStepThrough]
        public static void AddRange<T>(this System.Collections.Generic.IList<T> collection, IEnumerable<T> items)
        {
            if (collection != null && items != null)
            {
                foreach (T t in items)
                {
                    collection.Add(t);
                }
            }
        }


        /// <summary>
        /// Lazy: the source is not modified and nothing is enumerated until the result is iterated.
        /// Applied to {1, 2} with 3, the result yields 1, 2, 3.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        [System.Diagnostics.DebuggerStepThrough]
        public static IEnumerable<T> Add<T>(this IEnumerable<T> e, T value)
        {
            foreach (T t in e)
            {
                yield return t;
            }
            yield return value;
            yield break;
        }


        /// <summary>
        /// Items are inserted from last to first at one index, so they keep their order as a block.
        /// Inserting [a, b] at 1 into [x, y] gives [x, a, b, y], and an index outside 0 to Count
        /// appends at the end. Items are copied into a list before the null check, so null items
        /// throws ArgumentNullException from the List constructor.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        [System.Diagnostics.DebuggerStepThrough]
        public static void AddRangeAtIndex<T>(this System.Collections.Generic.IList<T> collection, IEnumerable<T> items, int startIndex)
        {
            List<T> storageList = new List<T>(items);
            if (collection != null && items != null)
            {
                if (startIndex < 0 || startIndex > collection.Count) startIndex = collection.Count;
                for (int i = storageList.Count - 1; i >= 0; i--)
                {
                    T j = storageList[i];
                    if (startIndex >= 0 && startIndex <= collection.Count)
                    {
                        collection.Insert(startIndex, j);
                    }
                    else
                    {
                        collection.Add(j);
                    }
                }
            }
        }

        /// <summary>
        /// Both values are converted to ulong, and the result is true only when every bit set in
        /// value is also set in variable. 0b0110 against 0b0010 gives true, against 0b0011 false,
        /// and a zero value is always true.
        /// </summary>
        public static bool HasFlag(this Enum variable, Enum value)
        {
            ulong numValue = Convert.ToUInt64(variable);
            ulong numFlag = Convert.ToUInt64(value);

            return (numValue & numFlag) == numFlag;
        }
    }
}
