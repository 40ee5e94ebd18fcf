// Stand-in for the video engine's playback (outside code): it registers on the bus under the replay program's
// command name once the program's first playback response server registers (the bus tells it), then cues the start item of each project loaded (<ntk_load>) or seeked to (<ntk_seek>), reports
// it on air to the output's response name, and marks its out point at the media's end when the out point lies
// past it. The length comes from the file (the movie header of an MP4/MOV file), else from the setting
// /playback/clip_length (seconds); with neither, no mark is sent.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using FrameWork.Versions.CLR;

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
            if (msg.Name == "ntk_load")
            {
                projects[output] = msg.Elements().ToList();
                Cue(output, (string)msg.Attribute("start_item"));
            }
            else if (msg.Name == "ntk_seek")
                Cue(output, (string)msg.Attribute("item_id"));
        }

        /// <summary>The item of that id, else the first one, goes on air.</summary>
        private void Cue(string output, string id)
        {
            List<XElement> items;
            if (!projects.TryGetValue(output, out items) || items.Count == 0)
                return;
            XElement item = items.FirstOrDefault(i => (string)i.Attribute("id") == id) ?? items[0];
            string reply = "UI|playback:response" + output;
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
                if (!string.IsNullOrEmpty(path) && File.Exists(path))
                    using (var reader = new BinaryReader(File.OpenRead(path)))
                    {
                        seconds = MovieLength(reader, reader.BaseStream.Length);
                        if (seconds > 0)
                            return seconds;
                    }
            }
            catch (IOException)
            {
            }
            double.TryParse(Access.Setting("/playback/clip_length"), NumberStyles.Float, CultureInfo.InvariantCulture, out seconds);
            return seconds;
        }

        /// <summary>Walks the boxes up to end for the movie header (moov/mvhd): its duration over its time scale.</summary>
        private static double MovieLength(BinaryReader reader, long end)
        {
            while (reader.BaseStream.Position + 8 <= end)
            {
                long start = reader.BaseStream.Position;
                long size = BigEndian(reader, 4);
                string type = Encoding.ASCII.GetString(reader.ReadBytes(4));
                if (size == 1)
                    size = BigEndian(reader, 8);
                else if (size == 0)
                    size = end - start;
                if (size < 8)
                    return 0;
                if (type == "moov")
                    return MovieLength(reader, start + size);
                if (type == "mvhd")
                {
                    bool wide = reader.ReadByte() == 1;
                    reader.ReadBytes(wide ? 19 : 11);
                    double scale = BigEndian(reader, 4);
                    return scale > 0 ? BigEndian(reader, wide ? 8 : 4) / scale : 0;
                }
                reader.BaseStream.Position = start + size;
            }
            return 0;
        }

        private static long BigEndian(BinaryReader reader, int bytes)
        {
            long value = 0;
            foreach (byte b in reader.ReadBytes(bytes))
                value = value << 8 | b;
            return value;
        }
    }
}
