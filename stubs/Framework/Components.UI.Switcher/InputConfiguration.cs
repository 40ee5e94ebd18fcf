// Stand-in for the switcher library's input configuration from the engine (outside code): the engine's
// &lt;input_config&gt; makes the switcher's columns (one per element with an id) and the physical inputs
// (ColumnList.InputSettings.PhysicalInputs, one per switcher_input).
using System;
using System.Linq;
using System.Xml.Linq;
using Components.UI.Switcher.Interfaces.Constants;

namespace Components.UI.Switcher
{
    public static class InputConfiguration
    {
        /// <summary>Set once the engine's input configuration has been applied.</summary>
        public static volatile bool HasSetupInputConfig;

        /// <summary>The button order of the switcher rows; null before the engine sent it.</summary>
        public static XElement SwitcherButtonOrder { get; private set; }
        public static XElement CrossPointButtonOrder { get; private set; }

        /// <summary>
        /// Each child with an "id" becomes a column: index (else its position), type (a ColumnType name,
        /// else Input), name (its long name) and switcher_input (its switcher input number, which gets a physical input).
        /// </summary>
        public static void SetupInputConfig(XElement inputConfig, XElement audioMixerConfig)
        {
            var list = ColumnList.GetColumnList();
            int position = list.Columns.Count;
            foreach (var element in inputConfig.Elements().Where(e => e.Attribute("id") != null))
            {
                string id = (string)element.Attribute("id");
                if (list.GetColumnById(id) != null)
                    continue;
                ColumnType type;
                if (!Enum.TryParse((string)element.Attribute("type"), true, out type))
                    type = ColumnType.Input;
                var column = new Column(id, (int?)element.Attribute("index") ?? position, type, null)
                {
                    CustomLongName = (string)element.Attribute("name") ?? id,
                    SwitcherInputNumber = (int?)element.Attribute("switcher_input")
                };
                list.Columns.Add(column);
                position++;
                while (column.SwitcherInputNumber >= ColumnList.InputSettings.PhysicalInputs.Count)
                    ColumnList.InputSettings.PhysicalInputs.Add(new Framework.UI.Video.CombInputSettings.PhysicalInput());
            }
            HasSetupInputConfig = true;
        }

        public static void SetupInputSwitcherBtnOrder(XElement switcherConfig)
        {
            SwitcherButtonOrder = switcherConfig;
        }

        public static void SetupCrossPointInputSwitcherBtnOrder(XElement switcherConfig)
        {
            CrossPointButtonOrder = switcherConfig;
        }
    }
}
