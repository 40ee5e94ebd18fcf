using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Components.UI.Config;

namespace Components.UI.Macros
{
    /// <summary>
    /// The macro system's store of global variables: name/value pairs that macros refer to as {name}.
    /// SerializeGlobals keeps them in the session, from which they are read on first use; every write
    /// to GlobalVars raises GlobalVariablesChanged.
    /// </summary>
    public static class MacroVariables
    {
        public class GlobalVariableDictionary : Dictionary<string, string>
        {
            public new string this[string key]
            {
                get { return base[key]; }
                set { base[key] = value; OnGlobalVariablesChanged(); }
            }

            public new void Clear()
            {
                base.Clear();
                OnGlobalVariablesChanged();
            }
        }

        // A name starts with a letter or underscore and goes on with letters, digits or underscores.
        private static readonly Regex s_name_pattern = new Regex(@"^[A-Za-z_][A-Za-z0-9_]*$");

        public static event EventHandler GlobalVariablesChanged;

        public static GlobalVariableDictionary GlobalVars { get; } = new GlobalVariableDictionary();

        static MacroVariables()
        {
            var saved = SessionHandler.GetSessionHandler().GetXmlElement("GlobalVariables");
            foreach (var v in saved?.Elements("Variable") ?? Enumerable.Empty<XElement>())
            {
                ((Dictionary<string, string>)GlobalVars)[(string)v.Attribute("Name")] = v.Value;
            }
        }

        public static bool IsVariableNameValid(string name)
        {
            return name != null && s_name_pattern.IsMatch(name);
        }

        public static void SerializeGlobals()
        {
            SessionHandler.GetSessionHandler().SetXmlElement(new XElement("GlobalVariables",
                GlobalVars.Select(v => new XElement("Variable", new XAttribute("Name", v.Key), v.Value ?? string.Empty))), true);
        }

        private static void OnGlobalVariablesChanged()
        {
            GlobalVariablesChanged?.Invoke(null, EventArgs.Empty);
        }
    }
}
