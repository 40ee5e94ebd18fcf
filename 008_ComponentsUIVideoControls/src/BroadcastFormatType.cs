/*
 * Lists broadcast format types, each with an explicit non-sequential integer value.
 */
namespace Components.UI.VideoControls
{
    public enum BroadcastFormatType
    {
        NTSC = 1,
        NTSCJ = 2,
        NTSCO = 3,
        PAL = 4,
        Custom = 8,
        YV12 = 16
    }
}
