// Stand-in for the switcher library's input configuration from the engine (outside code): the engine's
// &lt;input_config&gt; makes the switcher's columns (one per element with an id) and the physical inputs
// (ColumnList.InputSettings.PhysicalInputs, one per switcher_input), and links each column to its physical input.
// The switcher rows' button order is the engine's and is not kept here.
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

        /// <summary>
        /// Each child with an "id" becomes a column: index (else its position), type (a ColumnType name,
        /// else Input), name (its long name), switcher_input (its switcher input number, which gets a physical input),
        /// module_id (its switcher module) and ddr_source (the physical input a media player plays through).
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
                    SwitcherInputNumber = (int?)element.Attribute("switcher_input"),
                    SwitcherModuleId = (string)element.Attribute("module_id"),
                    DdrSourceA = (int?)element.Attribute("ddr_source")
                };
                list.Columns.Add(column);
                position++;
                while (column.SwitcherInputNumber >= ColumnList.InputSettings.PhysicalInputs.Count)
                    ColumnList.InputSettings.PhysicalInputs.Add(new Framework.UI.Video.CombInputSettings.PhysicalInput());
                if (column.SwitcherInputNumber >= 0)
                    column.Input = ColumnList.InputSettings.PhysicalInputs[column.SwitcherInputNumber.Value];
            }
            HasSetupInputConfig = true;
        }

        public static void SetupInputSwitcherBtnOrder(XElement switcherConfig)
        {
        }

        public static void SetupCrossPointInputSwitcherBtnOrder(XElement switcherConfig)
        {
        }
    }
}
