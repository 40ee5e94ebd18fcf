// Stand-in for the services library's source menu helper (outside code). It lives with the controls
// stand-ins because it fills their HierarchicalCombo (stubs/Framework cannot reference this project).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Components.UI.Controls;
using Components.UI.Services.Interfaces.Constants;
using Components.UI.Services.Interfaces.Entities;
using Components.UI.Switcher;

namespace Components.UI.Services.Helpers
{
    public static class SourceHelper
    {
        public class FillResult
        {
            /// <summary>True leaves the source out of the menu.</summary>
            public bool Ignore { get; set; }
        }

        /// <summary>
        /// Refills the combo with the switcher's sources (the columns): a source is left out when the filter
        /// says so or when usages are given and it has none of them; the sources of a category that
        /// groupCategory accepts go under one entry named after the category. Each entry's tag is its source,
        /// and the bindings returned for it are set on it.
        /// </summary>
        public static void FillHierarchicalComboWithSources(HierarchicalCombo combo, Func<ISource, FillResult> filter, Func<SourceCategory, bool> groupCategory,
            Func<ISource, Dictionary<DependencyProperty, Binding>> bindings, SourceUsage[] usages = null)
        {
            combo.Clear();
            var groups = new Dictionary<SourceCategory, MenuItem>();
            foreach (ISource source in ColumnList.GetColumnList().Columns)
            {
                if (filter(source).Ignore || usages != null && usages.Length > 0 && !usages.Any(u => (source.SourceUsage & u) == u))
                    continue;
                MenuItem parent = null;
                if (source.SourceCategory != null && groupCategory(source.SourceCategory) && !groups.TryGetValue(source.SourceCategory, out parent))
                    groups[source.SourceCategory] = parent = combo.AddCategory(source.SourceCategory.Name);
                var item = parent == null ? combo.AddMenuItem(source.Title, source) : combo.AddMenuItem(source.Title, parent, source);
                foreach (var binding in bindings(source))
                    item.SetBinding(binding.Key, binding.Value);
            }
        }
    
        /// <summary>The output formats of the standard signal types, for SDI and HDMI, at the session's rate family.</summary>
        public static System.Collections.Generic.IEnumerable<Components.UI.Switcher.ConnectionFormat> GetConnectionAllFormats(bool pal)
        {
            string rate = pal ? "50" : "60";
            var signals = new[] { pal ? "576i" : "480i", "720p", "1080i", "1080p", "2160p" };
            foreach (var connection in new[] { "sdi", "hdmi" })
                foreach (var signal in signals)
                    yield return new Components.UI.Switcher.ConnectionFormat
                    {
                        m_signal_type = signal,
                        m_aspectratio = signal.StartsWith("4") || signal.StartsWith("5") ? "4:3" : "16:9",
                        m_connection_type = connection,
                        m_sample_rate = signal.EndsWith("i") ? (pal ? "25" : "30") : rate,
                        m_Friendly_Name = signal + " " + connection.ToUpperInvariant(),
                        m_isInterlaced = signal.EndsWith("i"),
                        m_isSD = signal.StartsWith("4") || signal.StartsWith("5")
                    };
        }
}
}
