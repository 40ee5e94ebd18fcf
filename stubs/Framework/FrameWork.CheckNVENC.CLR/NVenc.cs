// Stand-in for the engine's check of the graphics card's hardware encoder sessions (outside code): no
// encoder here, so no streams can be encoded on it.
namespace FrameWork.CheckNVENC.CLR
{
    public static class NVenc
    {
        /// <summary>Number of streams the hardware encoder can take (0 without one).</summary>
        public static int CheckNVencSupport()
        {
            return 0;
        }
    }
}
