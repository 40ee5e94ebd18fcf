// Stand-in for the shortcuts library's shortcut message (outside code).
using System;
using System.Collections.Generic;

namespace Components.UI.Shortcuts
{
    public class ShortcutEventArgs : EventArgs
    {
        public ShortcutEventArgs()
        {
        }

        public ShortcutEventArgs(string shortcutName, object value)
        {
            ShortcutName = shortcutName;
            Value = value;
        }

        /// <summary>Whether the shortcut goes to the macro log.</summary>
        public bool IsLogged { get; set; } = true;
        /// <summary>Set by a filter so the shortcut reaches no handler.</summary>
        public bool Handled { get; set; }
        /// <summary>Set on a shortcut a delegate made from another one.</summary>
        public bool CreatedByDelegate { get; set; }
        /// <summary>Set on a shortcut a delegate sent on as others.</summary>
        public bool Delegated { get; set; }

        /// <summary>A copy with the same name, value and named parameters.</summary>
        public ShortcutEventArgs Clone()
        {
            var copy = (ShortcutEventArgs)MemberwiseClone();
            copy.m_Values = new Dictionary<string, object>(Values);
            return copy;
        }

        public string ShortcutName { get; set; }
        public object Value { get; set; }
        /// <summary>Named parameters set with SetValue.</summary>
        public Dictionary<string, object> Values => m_Values;
        private Dictionary<string, object> m_Values = new Dictionary<string, object>();

        public bool HasValue(string name)
        {
            return Values.ContainsKey(name);
        }

        /// <summary>The named parameter; null when it was not set.</summary>
        public object GetValue(string name)
        {
            object value;
            return Values.TryGetValue(name, out value) ? value : null;
        }

        public void SetValue(object value)
        {
            Value = value;
        }

        public void SetValue(string name, object value)
        {
            Values[name] = value;
        }
    
        /// <summary>Who sent the shortcut; null when not given.</summary>
        public string SenderName { get; set; }
}
}
