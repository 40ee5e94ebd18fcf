/*
 * Wraps DisplayManager queries for display settings. It looks up attached or active displays by
 * index with bounds checks, labels a display mode with its size and a known aspect ratio, and
 * keeps one mode per resolution. It also finds which attached displays are outputs 0 and 1 of an
 * Intel adapter.
 */
using Framework.UI.Graphics;
using System.Collections.Generic;
using System.Linq;

namespace Modules2.Replay.WPF.Utilities
{
   public class DisplayHelper
   {
      // Known aspect ratios (others will be ignored):
      private Dictionary<string, string>
         DefinedAspectRatios = new Dictionary<string, string>
            {
               {"4:3", "4:3"},
               {"8:5", "16:10"},
               {"16:9", "16:9"},
            };

      /// <summary>
      /// Any index outside 0 to AttachedDisplayCount - 1 gives null instead of an exception.
      /// </summary>
      public Display GetAttachedDisplay(int displayIndex)
      {
         if ((displayIndex < 0) || (displayIndex >= DisplayManager.AttachedDisplayCount))
         {
            return null;
         }
         return DisplayManager.AttachedDisplays[displayIndex];
      }

      /// <summary>
      /// This indexes the active-display list, whose positions need not match the attached-display
      /// list.
      /// </summary>
      public Display GetActiveDisplay(int displayIndex)
      {
         if ((displayIndex < 0) || (displayIndex >= DisplayManager.ActiveDisplayCount))
         {
            return null;
         }
         return DisplayManager.ActiveDisplays[displayIndex];
      }

      public string GetResolutionDisplayName(DisplayMode displayMode)
      {
         if (displayMode == null)
         {
            return string.Empty;
         }

         // For example, 1920x1080 with ratio 16:9 becomes "1920x1080, 16:9", ratio 8:5 is shown as
         // "16:10", and an unlisted ratio such as 5:4 gives just "1280x1024".
         string aspectRatio = string.Format("{0}:{1}", displayMode.AspectRatioX, displayMode.AspectRatioY);

         return string.Format("{0}x{1}{2}",
            displayMode.Width,
            displayMode.Height,
            DefinedAspectRatios.ContainsKey(aspectRatio) ? ", " + DefinedAspectRatios[aspectRatio] : string.Empty);
      }

      // Select display modes for all different resolutions
      public DisplayMode[] GetDisplayModes(Display display)
      {
         // A null display or a null mode list gives an empty array rather than null.
         if ((display == null) || (display.SupportedDisplayModes == null))
         {
            return new DisplayMode[] { };
         }
         // Modes are grouped by their "WxH" text and the first mode of each group, in the
         // display's own order, is kept.
         return display.SupportedDisplayModes.GroupBy(x => string.Format("{0}x{1}", x.Width, x.Height))
            .Where(x => x.Count() > 0)
            .Select(x => x.FirstOrDefault())
            .ToArray();
      }

      // Retrives indecies in DisplayManager.AttachedDisplays collection
      // of displays of outputs 1 and 2 (for Intel-based adapters)
      // First element will hold index of output 1, second - output 2
      public int?[] GetResolutionDisplaysIndices()
      {
         // Slot 0 is for IndexOnDevice 0 and slot 1 for IndexOnDevice 1, and a slot stays null
         // when no matching display is found.
         int?[] res = { null, null };
         for (int i = 0; i < DisplayManager.AttachedDisplayCount; i++)
         {
            var display = DisplayManager.AttachedDisplays[i];
            // The adapter name is matched without regard to case, and limiting IndexOnDevice to 0
            // or 1 keeps it within the two-slot array. If a later display has the same
            // IndexOnDevice it overwrites the earlier one.
            if ((display.AdapterName.ToLower().Contains("intel")) &&
                (display.IndexOnDevice >= 0) && (display.IndexOnDevice < 2))
            {
               res[display.IndexOnDevice] = i;
            }
         }
         return res;
      }
   }
}
