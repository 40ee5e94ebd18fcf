// Stand-in for the switcher library's compact surface main/ME bar (outside code): plain state.
namespace Components.UI.Switcher
{
    public class TcsMAMEBarViewModel
    {
        /// <summary>The virtual input (mix effect) the bar shows as delegated.</summary>
        public static int VirtualInputsDelFlag { get; private set; }

        public static void SetVirtualInputsDelFlag(int index)
        {
            VirtualInputsDelFlag = index;
        }

        public bool IsActive { get; set; }
    }
}
