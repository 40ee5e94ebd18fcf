/*
 * Three states: animating on, animating off, or not animating.
 */
namespace Components.UI.VideoControls.PresetDock
{
    public enum AnimatingState
    { 
        On,
        Off,
        NotAnimating
    }
}
