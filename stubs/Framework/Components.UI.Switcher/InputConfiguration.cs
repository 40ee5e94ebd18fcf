// Stand-in for the switcher library's input configuration from the engine (outside code).

namespace Components.UI.Switcher
{
    public static class InputConfiguration
    {
    }
}
