// Stand-in for the framework's trace logger (outside code).

namespace Framework.UI.Logging
{
    public class Logger
    {
    }
}
