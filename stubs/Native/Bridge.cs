// Stand-in for the native side of the bridge: switcher, network, bitmap, NDI and preview structures
// and the placement-new tags (outside code). Sizes are those the bridge code allocates and deletes.
namespace FrameWork.Bitmaps { public unsafe struct gi { fixed byte bytes[24]; } }
namespace FrameWork.Communication3.implementation { public unsafe struct address { fixed byte bytes[24]; } }
namespace Processing.Switcher.device_state
{
    public struct iw { }
    public struct tbar_data { }
    public unsafe struct overlay_data { fixed byte bytes[584]; }
    public struct row_description { public struct s__border_image { public long handle; } }
}
namespace Processing.Switcher.download2 { public struct output_description_type { public unsafe struct destination_type { fixed byte bytes[24]; } } }
namespace Processing.NDI.Plugins.Lib.URL.parser { public struct KeyVal { } }
namespace Components.LiveSet.Preview.device { public unsafe struct layer_desc { fixed byte bytes[40]; } }
public struct ag { public struct __clr_placement_new_t { } }
public struct ah { public struct __clr_placement_new_t { } }
public struct af { public struct __clr_placement_new_t { } }
