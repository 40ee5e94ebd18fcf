// Stand-in for the config library's LED display control (outside code).

namespace Components.UI.Config
{
    public class LEDControl
    {
    }
}
