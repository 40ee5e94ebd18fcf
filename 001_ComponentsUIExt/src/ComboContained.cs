/*
 * Two enums: format kinds for a combo, ending in None, and the actions a combo can offer.
 */
using Components.UI.Controls;
using Components.UI.VideoControls;
using Framework.UI;
using Framework.UI.Video;

namespace Components.UI.Ext
{
    public enum ComboFormatType
    {
        ExtFormatType = 0,
        HWFormatType,
        NDIType,
        MediaType,
        None
    }

    public enum ComboAction
    {
        AddMedia = 0,
        AddIpCamera,
        ConfigureRemoteSources
    }
}
