// Part of the stand-ins for the media engine (outside code): reads the movie header of an MP4/MOV file (its boxes),
// for the media reader and the playback stand-ins: the movie's length and the size of its first video track.
using System.IO;
using System.Text;

namespace Processing.FileReader.Main.CLR.Base
{
    public class MovieHeader
    {
        /// <summary>Reads the file's boxes; throws an IOException when the file can't be read.</summary>
        public MovieHeader(string path)
        {
            // Older QuickTime files have no file type box.
            IsQuickTime = true;
            using (var reader = new BinaryReader(File.OpenRead(path)))
                Walk(reader, reader.BaseStream.Length);
        }

        /// <summary>The movie's length in seconds; 0 when the file has no movie header.</summary>
        public double Duration { get; private set; }
        public int Width { get; private set; }
        public int Height { get; private set; }
        /// <summary>Whether the file type box names QuickTime ("qt  "), or the file has none.</summary>
        public bool IsQuickTime { get; private set; }

        /// <summary>Walks the boxes up to end, into the movie (moov) and its tracks (trak).</summary>
        private void Walk(BinaryReader reader, long end)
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
                    return;
                if (type == "ftyp")
                    IsQuickTime = Encoding.ASCII.GetString(reader.ReadBytes(4)) == "qt  ";
                else if (type == "moov" || type == "trak")
                    Walk(reader, start + size);
                else if (type == "mvhd")
                {
                    // Version 1 has 64-bit times: creation and modification times, then the time scale and the duration.
                    bool wide = reader.ReadByte() == 1;
                    reader.ReadBytes(wide ? 19 : 11);
                    double scale = BigEndian(reader, 4);
                    Duration = scale > 0 ? BigEndian(reader, wide ? 8 : 4) / scale : 0;
                }
                else if (type == "tkhd" && Width == 0)
                {
                    // The track's width and height (16.16 fixed point) end the track header; a sound track has none.
                    bool wide = reader.ReadByte() == 1;
                    reader.ReadBytes(wide ? 87 : 75);
                    Width = (int)(BigEndian(reader, 4) >> 16);
                    Height = (int)(BigEndian(reader, 4) >> 16);
                }
                reader.BaseStream.Position = start + size;
            }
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
