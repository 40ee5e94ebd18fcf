/*
 * A shortcut filter that marks events as Handled so they go no further. An event is dropped when
 * its name is in a name-only set, or when both its name and value match a registered pair. A
 * stripe delegate_flags event is also dropped when its int value shares bits with both masks of
 * either mask pair from ProductSurfaceDelegate. Names and values are added and removed at run time
 * through Add2Filter and RemoveFromFilter, and the event object is returned whether or not it was
 * marked.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Components.UI.Shortcuts;
using Components.UI.Controls;
using Components.UI.Styles;

namespace Modules.UI
{
    public class ShortcutTranslator : Filter
    {

        private HashSet<string> _shortCuts2IgnoreAlwaysAndForEva;
        private HashSet<string> _Shortcuts2FilterOut;
        private Dictionary<string, object> _Shortcuts2FilterOutWithValues;


        #region CTORs 
        public ShortcutTranslator()
        {
            _shortCuts2IgnoreAlwaysAndForEva = new HashSet<string>();
            _Shortcuts2FilterOut = new HashSet<string>();
            _Shortcuts2FilterOutWithValues = new Dictionary<string, object>();

            // Adds one name of the form "<stripe>_delegate_flags" per stripe name; these names are
            // only checked with the bitmask tests.
            ProductSurfaceDelegate.GetStripeNames().ForEach(strip =>_shortCuts2IgnoreAlwaysAndForEva.Add(strip + "_delegate_flags"));

        }


        #endregion
        public void Add2Filter(List<string> list)
        {
            list.ForEach(shortcut => _Shortcuts2FilterOut.Add(shortcut));
        }
        public void RemoveFromFilter(List<string> list)
        {
            list.ForEach(shortcut => _Shortcuts2FilterOut.Remove(shortcut));
        }

        /// <summary>
        /// One value is kept per name, so a later call replaces the earlier value.
        /// </summary>
        public void Add2Filter(string shortcut, object value)
        {
            _Shortcuts2FilterOutWithValues.AddOrUpdate(shortcut, value);
        }

        public void RemoveFromFilter(string shortcut)
        {
            _Shortcuts2FilterOutWithValues.Remove(shortcut);
        }

        public override ShortcutEventArgs FilterShortcut(ShortcutEventArgs args)
        {
            // Checks run in this order, and the first match wins.
            if (_Shortcuts2FilterOut.Any(shortcut => ControlsHelper.FastEquals(args.ShortcutName, shortcut)))
                args.Handled = true;
            else if(args.Value != null && _Shortcuts2FilterOutWithValues.Any(kv => ControlsHelper.FastEquals(args.ShortcutName, kv.Key) && args.Value.Equals(kv.Value)))
                args.Handled = true;
            else if (_shortCuts2IgnoreAlwaysAndForEva.Any(shortcut => ControlsHelper.FastEquals(args.ShortcutName, shortcut)))
            {
                // The (int) unboxing throws InvalidCastException if the value is not a boxed int.
                // An event is dropped when its value shares a bit with both GetMaMEsPrevEnums and
                // GetMixOutEnums, or with both GetMixEnums and GetOutEnums.
                if (args.Value != null && (ProductSurfaceDelegate.GetMaMEsPrevEnums() & (int)args.Value) != 0 && (ProductSurfaceDelegate.GetMixOutEnums() & (int)args.Value) != 0)
                    args.Handled = true;
                else if(args.Value != null && (ProductSurfaceDelegate.GetMixEnums() & (int)args.Value) != 0 && (ProductSurfaceDelegate.GetOutEnums() & (int)args.Value) != 0)
                    args.Handled = true;                

            }
            // The same args object is returned, with Handled set when a rule matched.
            return args;
        }
    }
}
