/*
 * Kinds of source an input can take (none, NDI, external, media or follow), plus a separator
 * entry.
 */
using Components.UI.VideoControls;
using Framework.UI;
using Framework.UI.Video;
using Framework.UI.Video.External;

namespace Components.UI.Ext
{
    public enum InputSourceType
    {
        None = 0,
        NDISource,
        ExtSource,
        MediaSource,
        FollowSource,
        Separator
    }
}
