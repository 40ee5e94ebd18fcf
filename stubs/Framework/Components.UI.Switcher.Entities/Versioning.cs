// Stand-in for the switcher library's feature switches (outside code): read from the settings.
using FrameWork.Versions.CLR;

namespace Components.UI.Switcher.Entities
{
    public static class Versioning
    {
        public static bool InputTracker_Enabled
        {
            get { return Access.Setting("/features/input_tracker") == "true"; }
        }

        public static bool Supports_FrameBuffers
        {
            get { return Access.Setting("/features/framebuffers") == "true"; }
        }
    
        /// <summary>Whether the product uses the simple switcher interface.</summary>
        public static bool SimpleUI => FrameWork.Versions.CLR.Access.Setting("/features/simple_ui") == "true";
        public static bool SwitcherUndo => FrameWork.Versions.CLR.Access.Setting("/features/switcher_undo") == "true";
        public static bool GeminiIndividualStripSupport => FrameWork.Versions.CLR.Access.Setting("/features/gemini_individual_strip") == "true";
}
}
