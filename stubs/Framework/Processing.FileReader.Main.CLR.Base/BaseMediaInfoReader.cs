// Stand-in for the media engine's reader of a media file's properties (outside code): the engine's reader
// derives from it and fills its properties when processing.
using System;

namespace Processing.FileReader.Main.CLR.Base
{
    public abstract class BaseMediaInfoReader
    {
        public double Duration { get; protected set; }
        public double Framerate { get; protected set; }
        public int Width { get; protected set; }
        public int Height { get; protected set; }
        public bool HasAlpha { get; protected set; }
        public bool HasError { get; protected set; }
        public bool IsAudio { get; protected set; }
        public bool IsClip { get; protected set; }
        public bool IsMov { get; protected set; }
        public bool IsProRes { get; protected set; }
        public bool IsSHQ { get; protected set; }

        public event EventHandler ProcessCompleted;

        /// <summary>Reads the file, then raises ProcessCompleted.</summary>
        public void Process()
        {
            Read();
            ProcessCompleted?.Invoke(this, EventArgs.Empty);
        }

        protected abstract void Read();
    }
}
