/*
 * Enumerates aspect ratios with explicit integer values from 0 to 3.
 */
namespace Components.UI.VideoControls
{
    public enum AspectRatioType
    {
        SixteenByNine = 0,
        FourByThree = 1,
        
        EightByNine = 2,
        ThirtyTwoByNine = 3,
    }
}
