// Stand-in for the media engine's reader of a media file's properties (outside code), which the import loads by
// file name: it works from the file's header. An MP4/MOV movie is a clip (its length, its video track's size,
// QuickTime marked as MOV), a WAV file is audio (its length), a file it can't read has an error, and anything
// else is a still. Frame rates, codecs and alpha are the engine's work and are not read.
using System;
using System.IO;
using System.Text;
using Processing.FileReader.Main.CLR.Base;

namespace Processing.FileReader.Main.CLR
{
    public class MediaInfoReader : BaseMediaInfoReader
    {
        private readonly string m_Path;

        /// <param name="asynchronous">Whether the engine reads on a thread of its own; here the read is done within Process.</param>
        public MediaInfoReader(string path, bool asynchronous)
        {
            m_Path = path;
        }

        protected override void Read()
        {
            try
            {
                using (var reader = new BinaryReader(File.OpenRead(m_Path)))
                {
                    byte[] head = reader.ReadBytes(12);
                    if (head.Length == 12 && Encoding.ASCII.GetString(head, 0, 4) == "RIFF" && Encoding.ASCII.GetString(head, 8, 4) == "WAVE")
                    {
                        IsAudio = true;
                        Duration = WaveLength(reader);
                        return;
                    }
                }
                var movie = new MovieHeader(m_Path);
                IsClip = movie.Duration > 0;
                if (!IsClip)
                    return;
                IsMov = movie.IsQuickTime;
                Duration = movie.Duration;
                Width = movie.Width;
                Height = movie.Height;
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                HasError = true;
            }
        }

        /// <summary>The sound's length from the WAV chunks: the data chunk's size over the format chunk's bytes a second.</summary>
        private static double WaveLength(BinaryReader reader)
        {
            double bytesPerSecond = 0;
            while (reader.BaseStream.Position + 8 <= reader.BaseStream.Length)
            {
                string id = Encoding.ASCII.GetString(reader.ReadBytes(4));
                long size = reader.ReadUInt32();
                long next = reader.BaseStream.Position + size + (size & 1);
                if (id == "fmt ")
                {
                    reader.ReadBytes(8);
                    bytesPerSecond = reader.ReadUInt32();
                }
                else if (id == "data")
                    return bytesPerSecond > 0 ? size / bytesPerSecond : 0;
                reader.BaseStream.Position = next;
            }
            return 0;
        }
    }
}
