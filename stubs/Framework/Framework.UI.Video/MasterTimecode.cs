// Stand-in for the engine's production clock (outside code): plain state; commands go on the in-process bus.
using System;
using FrameWork.Communication3.CLR;

namespace Framework.UI.Video
{
    public class MasterTimecode
    {
        public static MasterTimecode CurrentMasterTimecode { get; set; } = new MasterTimecode();

        public TimeSpan StartTime { get; set; } = TimeSpan.MinValue;
        public TimeSpan EndTime { get; set; } = TimeSpan.MinValue;
        public TimeSpan TimeCodeOffset { get; set; }
        public double Framerate { get; set; }

        /// <summary>Sends xml to the engine end point named destination.</summary>
        public void SendXmlString(string destination, string xml)
        {
            using (var msg = new Xml(xml))
                msg.Send(destination);
        }
    }
}
