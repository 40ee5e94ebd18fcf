// Stand-in for the shortcuts/macros library (outside code): a shortcut reaches the handlers attached to its
// name in this process, unless a filter registered through a DelegateManager marks it handled. A shortcut sent
// to the macro system goes on the bus to the engine's shortcut command server, not to this process's handlers.
using System;
using System.Collections.Generic;

namespace Components.UI.Shortcuts
{
    public class Shortcuts
    {
        private static readonly Shortcuts s_Instance = new Shortcuts();
        private readonly Dictionary<string, EventHandler<ShortcutEventArgs>> m_Handlers = new Dictionary<string, EventHandler<ShortcutEventArgs>>(StringComparer.OrdinalIgnoreCase);

        public static Shortcuts GetShortcuts()
        {
            return s_Instance;
        }

        public void AttachToShortcut(string name, EventHandler<ShortcutEventArgs> handler)
        {
            lock (m_Handlers)
            {
                EventHandler<ShortcutEventArgs> existing;
                m_Handlers.TryGetValue(name, out existing);
                m_Handlers[name] = existing + handler;
            }
        }

        public void TriggerShortcut(string name)
        {
            TriggerShortcut(name, null);
        }

        /// <summary>Runs the shortcut: its handlers get the value.</summary>
        public void TriggerShortcut(string name, object value)
        {
            var args = value as ShortcutEventArgs ?? new ShortcutEventArgs { Value = value };
            args.ShortcutName = name;
            Deliver(args);
        }

        /// <summary>Runs the shortcut as TriggerShortcut(name, value) does (the flag only tells whether a macro recorder may see it).</summary>
        public void TriggerShortcut(string name, object value, bool record)
        {
            TriggerShortcut(name, value);
        }

        /// <summary>Runs the shortcut as TriggerShortcut(name, value) does; how it is queued and whether it is logged change nothing here.</summary>
        public void TriggerShortcut(string name, object value, ShortcutProcessing processing, bool logged = true)
        {
            TriggerShortcut(name, value);
        }

        /// <summary>Keeps the state; with forceEvent its handlers are told even when the value did not change.</summary>
        public void SetState(string name, object value, bool forceEvent)
        {
            SetState(name, value, null, forceEvent);
        }

        /// <summary>Registers a shortcut name made at run time; handlers attach to it as to any other.</summary>
        public void AddDynamicShortcut(string name)
        {
            lock (m_Handlers)
                if (!m_Handlers.ContainsKey(name))
                    m_Handlers[name] = null;
        }

        public void SendShortcutToMacro(string name)
        {
            SendShortcutToMacro(name, null);
        }

        /// <summary>
        /// Reports the shortcut to the macro system: &lt;shortcut name value&gt; (a ShortcutEventArgs value's named
        /// parameters as attributes) goes to the engine's command server given to InitShortcuts; no handler here runs.
        /// </summary>
        public void SendShortcutToMacro(string name, object value)
        {
            var args = value as ShortcutEventArgs;
            var shortcut = new System.Xml.Linq.XElement("shortcut", new System.Xml.Linq.XAttribute("name", name),
                (args != null ? args.Value : value) == null ? null : new System.Xml.Linq.XAttribute("value", args != null ? args.Value : value));
            if (args != null)
                foreach (var parameter in args.Values)
                    shortcut.SetAttributeValue(parameter.Key, parameter.Value);
            if (m_CommandServer != null)
                new FrameWork.Communication3.CLR.Xml(shortcut.ToString()).Send(m_CommandServer);
        }

        private readonly Dictionary<string, object> m_States = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, EventHandler<FeedbackEventArgs>> m_StateHandlers = new Dictionary<string, EventHandler<FeedbackEventArgs>>(StringComparer.OrdinalIgnoreCase);

        /// <summary>Raised for every state set, for the web page of shortcut states.</summary>
        public event EventHandler<FeedbackEventArgs> UpdateStateWebPage;

        public void AttachToStateChange(string name, EventHandler<FeedbackEventArgs> handler)
        {
            lock (m_States)
            {
                EventHandler<FeedbackEventArgs> existing;
                m_StateHandlers.TryGetValue(name ?? string.Empty, out existing);
                m_StateHandlers[name ?? string.Empty] = existing + handler;
            }
        }

        /// <summary>The state's value; null when it was never set.</summary>
        public object GetState(string name)
        {
            lock (m_States)
            {
                object value;
                return m_States.TryGetValue(name, out value) ? value : null;
            }
        }

        /// <summary>Keeps the state and tells its handlers when it changed (always when force is set).</summary>
        public void SetState(string name, object value, string senderName = null, bool force = false)
        {
            EventHandler<FeedbackEventArgs> handler;
            lock (m_States)
            {
                object old;
                if (m_States.TryGetValue(name, out old) && Equals(old, value) && !force)
                    return;
                m_States[name] = value;
                m_StateHandlers.TryGetValue(name, out handler);
            }
            var args = new FeedbackEventArgs { ShortcutName = name, Value = value, SenderName = senderName };
            handler?.Invoke(this, args);
            UpdateStateWebPage?.Invoke(this, args);
        }

        /// <summary>The states set so far: &lt;shortcut_states&gt; with a &lt;state name value&gt; each.</summary>
        public System.Xml.Linq.XElement GetShortcutStatesInfo()
        {
            var info = new System.Xml.Linq.XElement("shortcut_states");
            lock (m_States)
                foreach (var state in m_States)
                    info.Add(new System.Xml.Linq.XElement("state", new System.Xml.Linq.XAttribute("name", state.Key), new System.Xml.Linq.XAttribute("value", state.Value ?? string.Empty)));
            return info;
        }

        private readonly List<Filter> m_Filters = new List<Filter>();

        /// <summary>Lets the filter see each shortcut before its handlers (DelegateManager.AddFilter).</summary>
        internal void AddFilter(Filter filter)
        {
            lock (m_Filters)
                m_Filters.Add(filter);
        }

        private void Deliver(ShortcutEventArgs args)
        {
            EventHandler<ShortcutEventArgs> handler;
            lock (m_Filters)
                foreach (var filter in m_Filters)
                    if ((args = filter.FilterShortcut(args)).Handled)
                        return;
            lock (m_Handlers)
                m_Handlers.TryGetValue(args.ShortcutName ?? string.Empty, out handler);
            handler?.Invoke(this, args);
        }
    
        // Keyed "<modifiers>+<key>" (e.g. "Control+F1"), so this class loads without the input types.
        private readonly Dictionary<string, string> m_KeyMap = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private readonly HashSet<string> m_KeysDown = new HashSet<string>();

        /// <summary>The engine's shortcut command server, which SendShortcutToMacro sends to; null before InitShortcuts.</summary>
        private string m_CommandServer;

        /// <summary>
        /// Reads the shortcut configuration file: each &lt;key key=".." modifiers=".." shortcut=".."/&gt; maps a
        /// key to the shortcut it triggers.
        /// </summary>
        public void InitShortcuts(string responseServer, string commandServer, string configFile)
        {
            m_CommandServer = commandServer;
            foreach (var key in System.Xml.Linq.XElement.Load(configFile).Descendants("key"))
            {
                string name = (string)key.Attribute("key");
                if (!string.IsNullOrEmpty(name))
                    m_KeyMap[((string)key.Attribute("modifiers") ?? "None") + "+" + name] = (string)key.Attribute("shortcut");
            }
        }

        /// <summary>Triggers the shortcut mapped to the key; false when none is.</summary>
        public bool ProcessKeyDown(System.Windows.Input.Key key, System.Windows.Input.ModifierKeys modifiers)
        {
            string name;
            if (!m_KeyMap.TryGetValue(modifiers + "+" + key, out name) || string.IsNullOrEmpty(name))
                return false;
            if (m_KeysDown.Add(key.ToString()))
                TriggerShortcut(name, true);
            return true;
        }

        public bool ProcessKeyUp(System.Windows.Input.Key key, System.Windows.Input.ModifierKeys modifiers)
        {
            string name;
            m_KeysDown.Remove(key.ToString());
            return m_KeyMap.TryGetValue(modifiers + "+" + key, out name) && !string.IsNullOrEmpty(name);
        }

        public void ReleaseAllKeys()
        {
            m_KeysDown.Clear();
        }

        /// <summary>Stops handling shortcuts: handlers are dropped.</summary>
        public void Shutdown()
        {
            lock (m_Handlers)
                m_Handlers.Clear();
        }
}
}
