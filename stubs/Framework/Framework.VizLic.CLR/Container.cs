// Stand-in for a licence container of the licence library (outside code).
namespace Framework.VizLic.CLR
{
    public class Container
    {
        public int Mask { get; set; }
        public int SerialNumber { get; set; }
    }
}
