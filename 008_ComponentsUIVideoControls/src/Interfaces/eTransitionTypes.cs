/*
 * Transition categories, which ISelectsTransition exposes through its TransitionType property.
 */
namespace Components.UI.VideoControls.Interfaces
{
    public enum eTransitionTypes
    {
        None,
        BACKGROUND,
        DSK,
        FTB,
        VI_OVERLAY,
        BACKGROUND_AND_ANIMATION
    }
}
