/*
 * Builds a read-only clip description from one clip XML element sent by a playlist host, together
 * with its PTZ keyframes from child keyframe elements. Numbers are parsed with the invariant
 * culture, so the decimal separator is always '.', and an attribute that is present but not
 * numeric makes Double.Parse throw out of the constructor.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;

namespace Components.UI.DDR
{
   public class SharedPlaylistClip
   {
      public string Name { get; }
      public string Path { get; }
      public double StartTime { get; }
      public double InTime { get; }
      public double OutTime { get; }
      public double Speed { get; }
      public List<PtzValue> Keyframes { get; }

      public SharedPlaylistClip(XmlNode xmlNode)
      {
         Keyframes = new List<PtzValue>();

         XmlNode attr;
         attr = xmlNode.Attributes["name"];
         Name = attr != null ? attr.Value : string.Empty;

         attr = xmlNode.Attributes["path"];
         Path = attr != null ? attr.Value : string.Empty;

         // A missing start_time reads as 0, while a missing in_time, out_time or speed becomes -1,
         // keeping those absent values apart from a real zero.
         attr = xmlNode.Attributes["start_time"];
         StartTime = attr != null ? Double.Parse(attr.Value, CultureInfo.InvariantCulture) : 0;

         attr = xmlNode.Attributes["in_time"];
         InTime = attr != null ? Double.Parse(attr.Value, CultureInfo.InvariantCulture) : -1;

         attr = xmlNode.Attributes["out_time"];
         OutTime = attr != null ? Double.Parse(attr.Value, CultureInfo.InvariantCulture) : -1;

         attr = xmlNode.Attributes["speed"];
         Speed = attr != null ? Double.Parse(attr.Value, CultureInfo.InvariantCulture) : -1;


         XmlNodeList keyframeNodeList = xmlNode.SelectNodes("keyframe");
         if (keyframeNodeList != null)
         {
            foreach (XmlNode keyframe in keyframeNodeList)
            {
               PtzValue ptz = new PtzValue();

               // A missing pan, tilt, zoom or timecode becomes 0, so an absent value and a real
               // zero look the same.
               attr = keyframe.Attributes["pan"];
               ptz.Pan = attr != null ? Double.Parse(attr.Value, CultureInfo.InvariantCulture) : 0;

               attr = keyframe.Attributes["tilt"];
               ptz.Tilt = attr != null ? Double.Parse(attr.Value, CultureInfo.InvariantCulture) : 0;

               attr = keyframe.Attributes["zoom"];
               ptz.Zoom = attr != null ? Double.Parse(attr.Value, CultureInfo.InvariantCulture) : 0;

               attr = keyframe.Attributes["timecode"];
               ptz.Timecode = attr != null ? Double.Parse(attr.Value, CultureInfo.InvariantCulture) : 0;

               // The time attribute is kept as raw text, separate from the numeric timecode.
               attr = keyframe.Attributes["time"];
               ptz.RealTimecode = attr != null ? attr.Value : string.Empty;

               Keyframes.Add(ptz);
            }
         }
      }
   }
}
