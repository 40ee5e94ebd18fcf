// Stand-in for the licence library's licence ids (outside code).
namespace Framework.VizLic.CLR
{
    public enum VizLicense
    {
        DEFAULT,
        VECTARPLUS,
        VECTARPLUS_LITE,
        VS4000SW
    }
}
