/*
 * Serializable holder for one pan, tilt and zoom keyframe, with a numeric timecode and a timecode
 * kept as text.
 */
using System;

namespace Components.UI.DDR
{
   [Serializable]
   public class PtzValue
   {
      public double Pan { get; set; }
      public double Tilt { get; set; }
      public double Zoom { get; set; }
      public double Timecode { get; set; }
      public string RealTimecode { get; set; }

      public PtzValue()
      {
      }
   }
}
