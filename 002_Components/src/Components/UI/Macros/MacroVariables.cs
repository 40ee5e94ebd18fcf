using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Linq;

namespace Components.UI.Macros
{
    /// <summary>
    /// The macro system's store of global variables: name/value pairs that macros refer to as {name}.
    /// They are loaded from GlobalsFile on first use and written back by SerializeGlobals; every write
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

            public new bool Remove(string key)
            {
                bool removed = base.Remove(key);
                if (removed)
                    OnGlobalVariablesChanged();
                return removed;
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

        public static string GlobalsFile { get; set; } =
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "ZennoNia", "Macros", "GlobalVariables.xml");

        public static GlobalVariableDictionary GlobalVars { get; } = new GlobalVariableDictionary();

        static MacroVariables()
        {
            try { LoadGlobals(); } catch { }
        }

        public static bool IsVariableNameValid(string name)
        {
            return name != null && s_name_pattern.IsMatch(name);
        }

        /// <summary>Replaces the globals with those saved in GlobalsFile (none when the file is missing).</summary>
        public static void LoadGlobals()
        {
            var loaded = new Dictionary<string, string>();
            if (File.Exists(GlobalsFile))
            {
                foreach (var v in XDocument.Load(GlobalsFile).Root.Elements("Variable"))
                {
                    loaded[(string)v.Attribute("Name")] = v.Value;
                }
            }

            ((Dictionary<string, string>)GlobalVars).Clear();
            foreach (var v in loaded)
            {
                ((Dictionary<string, string>)GlobalVars)[v.Key] = v.Value;
            }
            OnGlobalVariablesChanged();
        }

        public static void SerializeGlobals()
        {
            var doc = new XDocument(new XElement("GlobalVariables",
                GlobalVars.Select(v => new XElement("Variable", new XAttribute("Name", v.Key), v.Value ?? string.Empty))));

            Directory.CreateDirectory(Path.GetDirectoryName(GlobalsFile));
            // Values may hold line breaks (Shift+Enter in the dialog); entitizing keeps "\r\n" intact.
            using (var writer = XmlWriter.Create(GlobalsFile, new XmlWriterSettings { Indent = true, NewLineHandling = NewLineHandling.Entitize }))
            {
                doc.Save(writer);
            }
        }

        private static void OnGlobalVariablesChanged()
        {
            GlobalVariablesChanged?.Invoke(null, EventArgs.Empty);
        }
    }
}
