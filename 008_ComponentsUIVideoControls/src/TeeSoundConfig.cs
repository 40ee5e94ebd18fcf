/*
 * Declares a class with no members, state or behaviour.
 */
namespace Components.UI.VideoControls
{
    public class TeeSoundConfig
    {
    }
}
