// Stand-in for the licence library's application ids (outside code).
namespace Framework.VizLic.CLR
{
    public enum AppId
    {
        Default,
        VIZ4RENDER,
        VIZ4SENSOR,
        VS4000SW
    }
}
