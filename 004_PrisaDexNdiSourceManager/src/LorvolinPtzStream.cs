namespace PrisaDex.NdiSourceManager
{
    /// <summary>
    /// One of the Lorvolin PTZ camera's H.264 streams, by index; equal when the index is, so a
    /// freshly built list still holds the selected stream.
    /// </summary>
    public class LorvolinPtzStream
    {
        public LorvolinPtzStream(int index)
        {
            this.Index = index;
        }

        public int Index { get; private set; }

        /// <summary>
        /// The stream's part of the RTSP path: index 0 is "stream_1".
        /// </summary>
        public string GetUrl()
        {
            return "stream_" + (this.Index + 1);
        }

        public override bool Equals(object obj)
        {
            LorvolinPtzStream other = obj as LorvolinPtzStream;
            return other != null && other.Index == this.Index;
        }

        public override int GetHashCode()
        {
            return this.Index;
        }

        public override string ToString()
        {
            return "Stream " + (this.Index + 1);
        }
    }
}
