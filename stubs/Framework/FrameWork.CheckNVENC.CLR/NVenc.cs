// Stand-in for the engine's check of the graphics card's hardware encoder sessions (outside code, a device):
// the stand-in card takes as many sessions as the product's settings configure encoders.
namespace FrameWork.CheckNVENC.CLR
{
    public static class NVenc
    {
        /// <summary>Number of streams the hardware encoder can take.</summary>
        public static int CheckNVencSupport()
        {
            int configurable, nonConfigurable;
            int.TryParse(FrameWork.Versions.CLR.Access.Setting("/streaming/num_configurable_encoders"), out configurable);
            int.TryParse(FrameWork.Versions.CLR.Access.Setting("/streaming/num_non_configurable_encoders"), out nonConfigurable);
            return configurable + nonConfigurable;
        }
    }
}
