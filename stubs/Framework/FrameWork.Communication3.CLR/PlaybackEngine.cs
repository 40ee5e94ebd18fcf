// Stand-in for the video engine's playback (outside code): it registers on the bus under the replay program's
// command name once the program's first playback response server registers (the bus tells it). On <ntk_load> it
// puts each item of the project on air in turn, as the player takes an out point only for the item on air, and
// marks its out point at the media's end when the out point lies past it; then it cues the start item. On
// <ntk_seek> it cues the item sought. The length comes from the file (the movie header of an MP4/MOV file), else
// from the setting /playback/clip_length (seconds); with neither, no mark is sent. Rendering is the engine's work
// and is not done: <ntk_render> is answered with render_progress and render_complete with exit_code 0 (no file
// written), <ntk_render_cancel> with render_complete.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using FrameWork.Versions.CLR;
using Processing.FileReader.Main.CLR.Base;

namespace FrameWork.Communication3.CLR
{
    public class PlaybackEngine : CommunicationsServerInterface
    {
        private readonly Dictionary<string, List<XElement>> projects = new Dictionary<string, List<XElement>>();

        /// <summary>The name the replay program sends its playback commands to.</summary>
        internal const string CommandName = "playback:command";

        /// <summary>Told by the bus of each server registering: starts the engine when an output's playback response server comes.</summary>
        internal static void OnRegistered(string name)
        {
            if (name.StartsWith("UI|playback:response") && !Server.IsRegistered(CommandName))
                new Server(CommandName, new PlaybackEngine());
        }

        public override void ProcessXml(Xml p_msg)
        {
            XElement msg = XElement.Parse(p_msg.GetDataString());
            string output = (string)msg.Attribute("output_idx");
            string reply = "UI|playback:response" + output;
            if (msg.Name == "ntk_load")
            {
                projects[output] = msg.Elements().ToList();
                foreach (XElement item in projects[output])
                    OnAir(reply, item);
                Cue(output, reply, (string)msg.Attribute("start_item"));
            }
            else if (msg.Name == "ntk_seek")
                Cue(output, reply, (string)msg.Attribute("item_id"));
            else if (msg.Name == "ntk_render")
            {
                new Xml(new XElement("render_progress", new XAttribute("value", 1)).ToString()).Send(reply);
                new Xml(new XElement("render_complete", new XAttribute("exit_code", 0)).ToString()).Send(reply);
            }
            else if (msg.Name == "ntk_render_cancel")
                new Xml(new XElement("render_complete", new XAttribute("exit_code", 0)).ToString()).Send(reply);
        }

        /// <summary>The item of that id, else the first one, goes on air.</summary>
        private void Cue(string output, string reply, string id)
        {
            List<XElement> items;
            if (projects.TryGetValue(output, out items) && items.Count > 0)
                OnAir(reply, items.FirstOrDefault(i => (string)i.Attribute("id") == id) ?? items[0]);
        }

        /// <summary>Reports the item on air, and its out point at the media's end when the out point lies past it.</summary>
        private static void OnAir(string reply, XElement item)
        {
            new Xml(new XElement("current_item", item.Attribute("id"), new XAttribute("camera", (string)item.Attribute("camera") ?? "-1")).ToString()).Send(reply);
            double length = Length((string)item.Attribute("path")), outPoint;
            // An open out point (double.MaxValue, written rounded) does not parse back: it lies past any end.
            if (length > 0 && (!double.TryParse((string)item.Attribute("out"), NumberStyles.Float, CultureInfo.InvariantCulture, out outPoint) || outPoint > length))
                new Xml(new XElement("mark_out", item.Attribute("id"), new XAttribute("time", length)).ToString()).Send(reply);
        }

        private static double Length(string path)
        {
            double seconds;
            try
            {
                if (!string.IsNullOrEmpty(path) && File.Exists(path) && (seconds = new MovieHeader(path).Duration) > 0)
                    return seconds;
            }
            catch (IOException)
            {
            }
            double.TryParse(Access.Setting("/playback/clip_length"), NumberStyles.Float, CultureInfo.InvariantCulture, out seconds);
            return seconds;
        }
    }
}
