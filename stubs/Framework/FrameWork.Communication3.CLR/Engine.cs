// Stand-in for the video engine (outside code): when the program's command server registers on the bus, the
// engine sends it the start-up <config> built from the product's settings (/product/num_inputs inputs,
// /product/num_media_players media players, /output_hw/num_outputs outputs), from a thread of its own as the
// engine's messages come.
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using FrameWork.Versions.CLR;

namespace FrameWork.Communication3.CLR
{
    public static class Engine
    {
        /// <summary>Answers the server that registers under the name with the start-up configuration.</summary>
        public static void AnswerOnRegistration(string commandServerName)
        {
            Server.Registered += name =>
            {
                if (name == commandServerName)
                    Task.Run(() => new Xml(StartupConfig().ToString()).Send(name));
            };
        }

        /// <summary>
        /// One input (and its network output) per product input, the media players, one output clone per output, the audio mixer,
        /// and the shortcut configuration file (shortcuts.xml in the shortcut folders).
        /// </summary>
        public static XElement StartupConfig()
        {
            int inputs, players, outputs;
            int.TryParse(Access.Setting("/product/num_inputs"), out inputs);
            int.TryParse(Access.Setting("/product/num_media_players"), out players);
            int.TryParse(Access.Setting("/output_hw/num_outputs"), out outputs);
            var names = Enumerable.Range(1, inputs).Select(i => "input" + i).ToList();
            return new XElement("config",
                new XElement("input_config", names.Select((id, i) => new XElement("input", new XAttribute("id", id), new XAttribute("switcher_input", i))),
                    Enumerable.Range(1, players).Select(i => new XElement("input", new XAttribute("id", "ddr" + i), new XAttribute("type", "MediaPlayer")))),
                new XElement("audiomixer_config"),
                new XElement("network_output_config",
                    names.Select(id => new XElement("netout", new XAttribute("label", id), new XAttribute("type", "hardware_input"))),
                    Enumerable.Range(1, outputs).Select(i => new XElement("netout", new XAttribute("label", "output" + i), new XAttribute("type", "output_clone")))),
                new XElement("shortcuts_config", new XAttribute("filename", "shortcuts.xml"), new XAttribute("dir", "shortcut"),
                    new XElement("ui_input", new XAttribute("type", "response"), new XAttribute("name", "shortcuts:response")),
                    new XElement("ui_output", new XAttribute("type", "command"), new XAttribute("name", "shortcuts:command"))));
        }
    }
}
