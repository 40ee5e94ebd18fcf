// Stand-in for the video engine (outside code): when the main window's command server registers on the bus
// (the bus tells it), the engine sends it the start-up <config> built from the product's settings
// (/product/num_inputs inputs, /product/num_media_players media players, the columns of the preview, M/E preview
// and M/E follow feeds, /output_hw/num_outputs outputs, the session's output format from /output_format/*, the
// surface lookup file named by /product/surface_lookup),
// from a thread of its own as the engine's messages come.
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using FrameWork.Versions.CLR;

namespace FrameWork.Communication3.CLR
{
    public static class Engine
    {
        /// <summary>The main window's command server, which the engine configures.</summary>
        internal const string CommandServerName = "tchdlive:command";

        /// <summary>Told by the bus of each server registering: answers the main window's with the start-up configuration.</summary>
        internal static void OnRegistered(string name)
        {
            if (name == CommandServerName)
                Task.Run(() => new Xml(StartupConfig().ToString()).Send(name));
        }

        /// <summary>The columns of the switcher's preview, M/E preview and M/E follow feeds, which outputs can show.</summary>
        private static readonly string[] PreviewColumns = { "PREVIEW", "ME_PREVIEW", "ME_FOLLOW" };

        private static readonly string[] FormatSettings = { "xres", "yres", "frame_rate_numerator", "frame_rate_denominator", "interlaced", "encoding_system" };

        /// <summary>
        /// One input (and its network output) per product input, the media players (each playing through a switcher input of its own),
        /// the preview feeds' columns, one output clone per output, the audio mixer, the output format,
        /// the surface lookup file (in the shortcut folders) when the settings name one, and the shortcut configuration file (shortcuts.xml in the shortcut folders).
        /// </summary>
        private static XElement StartupConfig()
        {
            int inputs, players, outputs;
            int.TryParse(Access.Setting("/product/num_inputs"), out inputs);
            int.TryParse(Access.Setting("/product/num_media_players"), out players);
            int.TryParse(Access.Setting("/output_hw/num_outputs"), out outputs);
            var names = Enumerable.Range(1, inputs).Select(i => "Input" + i).ToList();
            return new XElement("config",
                new XElement("input_config", names.Select((id, i) => new XElement("input", new XAttribute("id", id), new XAttribute("switcher_input", i))),
                    Enumerable.Range(0, players).Select(i => new XElement("input", new XAttribute("id", "ddr" + (i + 1)), new XAttribute("type", "MediaPlayer"),
                        new XAttribute("switcher_input", inputs + i), new XAttribute("ddr_source", inputs + i))),
                    PreviewColumns.Select((id, i) => new XElement("input", new XAttribute("id", id), new XAttribute("type", "Other"),
                        new XAttribute("switcher_input", inputs + players + i), new XAttribute("module_id", id.ToLower())))),
                new XElement("audiomixer_config"),
                new XElement("network_output_config",
                    names.Select(id => new XElement("netout", new XAttribute("label", id), new XAttribute("type", "hardware_input"))),
                    Enumerable.Range(1, outputs).Select(i => new XElement("netout", new XAttribute("label", "output" + i), new XAttribute("type", "output_clone")))),
                new XElement("output_format", new XElement("settings", FormatSettings.Where(a => Access.Setting("/output_format/" + a) != "")
                    .Select(a => new XAttribute(a, Access.Setting("/output_format/" + a))))),
                Access.Setting("/product/surface_lookup") == "" ? null : new XElement("product_surface_config",
                    new XAttribute("filename", Access.Setting("/product/surface_lookup")), new XAttribute("dir", "shortcut")),
                new XElement("shortcuts_config", new XAttribute("filename", "shortcuts.xml"), new XAttribute("dir", "shortcut"),
                    new XElement("ui_input", new XAttribute("type", "response"), new XAttribute("name", "shortcuts:response")),
                    new XElement("ui_output", new XAttribute("type", "command"), new XAttribute("name", "shortcuts:command"))));
        }
    }
}
