// Stand-in for the shortcuts library's delegate (outside code): shortcuts named with its prefix go to the
// options selected by its flags (bit i selects option i).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Components.UI.Shortcuts
{
    public abstract class Delegate
    {
        private readonly string m_Prefix;
        /// <summary>The prefix of the delegate's own shortcuts.</summary>
        protected readonly string m_delegatePrefix;
        private readonly string m_ShortcutSelect;
        private List<DelegateOption> m_Selected = new List<DelegateOption>();

        protected Delegate(string prefix, string shortcutSelect) : this(prefix, shortcutSelect, false)
        {
        }

        /// <param name="rotary">Whether exactly one option is selected at a time (a rotary switch).</param>
        protected Delegate(string prefix, string shortcutSelect, bool rotary)
        {
            m_Prefix = prefix ?? string.Empty;
            m_delegatePrefix = m_Prefix;
            m_ShortcutSelect = shortcutSelect;
            IsRotary = rotary;
        }

        protected static Shortcuts ms_shortcuts => Shortcuts.GetShortcuts();

        public abstract string[] Options { get; }
        public abstract string[] ClientShortcuts { get; }
        public virtual string[] ExcludeFromMultiSelect => new string[0];
        public bool IsRotary { get; }

        public IEnumerable<DelegateOption> SelectedOptions => m_Selected;

        /// <summary>Index in Options of the first selected option; 0 when none is.</summary>
        public int RotaryIndex { get; private set; }

        public event EventHandler<DelegateSelectionChangedArgs> SelectionChanged;

        /// <summary>Attaches the client shortcuts and the "&lt;select&gt;_flags" shortcut.</summary>
        protected void Init()
        {
            foreach (var name in ClientShortcuts.Where(n => !string.IsNullOrEmpty(n)))
                ms_shortcuts.AttachToShortcut(name, DelegateShortcut);
            if (!string.IsNullOrEmpty(m_ShortcutSelect))
                ms_shortcuts.AttachToShortcut(m_ShortcutSelect + "_flags", HandleSelectDelegateFlags);
        }

        public virtual void SelectDelegateFlags(long flags)
        {
            var old = m_Selected;
            var options = Options;
            m_Selected = options.Where((o, i) => i < 64 && (flags & (1L << i)) != 0).Select(o => new DelegateOption(o)).ToList();
            int first = Array.FindIndex(options, o => m_Selected.Any(s => s.Prefix == o));
            RotaryIndex = first < 0 ? 0 : first;
            if (!string.IsNullOrEmpty(m_ShortcutSelect))
                ms_shortcuts.SetState(m_ShortcutSelect + "_flags", flags);
            OnSelectionChanged(old, m_Selected);
        }

        protected virtual void HandleSelectDelegateFlags(object sender, ShortcutEventArgs e)
        {
            if (e.Value != null)
                SelectDelegateFlags(Convert.ToInt64(e.Value));
        }

        /// <summary>Sends the shortcut on to each selected option, its prefix replaced by the option's.</summary>
        protected virtual void DelegateShortcut(object sender, ShortcutEventArgs e)
        {
            if (e.ShortcutName == null || !e.ShortcutName.StartsWith(m_Prefix, StringComparison.OrdinalIgnoreCase))
                return;
            foreach (var option in m_Selected.ToList())
            {
                var args = e.Clone();
                args.ShortcutName = option.Prefix + e.ShortcutName.Substring(m_Prefix.Length);
                args.CreatedByDelegate = true;
                e.Delegated = true;
                ms_shortcuts.TriggerShortcut(args.ShortcutName, args);
            }
        }

        protected virtual void OnSelectionChanged(IEnumerable<DelegateOption> oldSelection, IEnumerable<DelegateOption> newSelection)
        {
            SelectionChanged?.Invoke(this, new DelegateSelectionChangedArgs(oldSelection, newSelection));
        }
    
        /// <summary>The prefixes of the selected options.</summary>
        public IEnumerable<string> SelectedPrefixes => m_Selected.Select(o => o.Prefix).ToList();
}
}
