// Stand-in for the native side of the bridge: the OpenGL texture structures (outside code).
// A structure that an element-count getter reads holds that count; the others carry no payload.
namespace FrameWork.OpenGL
{
    public struct NativeBlock40_01 { public ulong count; }
    public struct NativeBlock40_02 { public ulong count; }
    public struct NativeBlock40_03 { public ulong count; }
    public struct NativeBlock40_04 { public ulong count; }
    public struct NativeBlock40_05 { public ulong count; }
    public struct NativeBlock40_06 { public ulong count; }
    public struct NativeBlock40_07 { public ulong count; }
    public struct NativeBlock40_08 { public ulong count; }
    public struct NativeBlock40_09 { public ulong count; }
    public struct NativeBlock40_10 { public ulong count; }
    public struct NativeBlock40_11 { public ulong count; }
    public struct NativeBlock40_12 { public ulong count; }
    public struct NativeBlock40_13 { public ulong count; }
    public struct NativeBlock40_14 { public ulong count; }
    public struct NativeBlock40_15 { public ulong count; }
    public struct NativeBlock40_16 { public ulong count; }
    public struct NativeBlock40_17 { public ulong count; }
    public struct NativeBlock40_18 { public ulong count; }
    public struct NativeBlock40_19 { public ulong count; }
    public struct NativeBlock40_20 { public ulong count; }
    public struct NativeBlock40_21 { public ulong count; }
    public struct NativeBlock40_22 { public ulong count; }
    public struct NativeBlock40_23 { public ulong count; }
    public struct NativeBlock40_24 { public ulong count; }
    public struct NativeBlock40_25 { public ulong count; }
    public struct NativeBlock40_26 { public ulong count; }
    public struct NativeBlock40_27 { public ulong count; }
    public struct NativeBlock40_28 { public ulong count; }
    public struct NativeBlock40_29 { public ulong count; }
    public struct NativeBlock40_30 { public ulong count; }
    public struct NativeBlock40_31 { public ulong count; }
    public struct NativeBlock40_32 { public ulong count; }
    public struct NativeBlock40_33 { public ulong count; }
    public struct NativeBlock40_34 { public ulong count; }
    public struct NativeBlock40_35 { public ulong count; }
    public struct NativeBlock40_36 { public ulong count; }
    public struct NativeBlock40_37 { public ulong count; }
    public struct NativeBlock40_38 { public ulong count; }
    public struct NativeBlock40_39 { public ulong count; }
    public struct NativeBlock40_40 { public ulong count; }
    public struct NativeBlock40_41 { public ulong count; }
    public struct NativeBlock40_42 { public ulong count; }
    public struct NativeBlock40_43 { public ulong count; }
    public struct NativeBlock40_44 { public ulong count; }
    public struct NativeBlock40_45 { public ulong count; }
    public struct NativeBlock40_46 { public ulong count; }
    public struct NativeBlock40_47 { public ulong count; }
    public struct NativeBlock40_48 { public ulong count; }
    public struct NativeBlock40_49 { public ulong count; }
    public struct NativeBlock40_50 { public ulong count; }
    public struct NativeBlock40_51 { public ulong count; }
    public struct NativeBlock40_52 { public ulong count; }
    public struct NativeBlock40_53 { public ulong count; }
    public struct NativeBlock40_54 { public ulong count; }
    public struct NativeBlock40_55 { public ulong count; }
    public struct NativeBlock40_56 { public ulong count; }
    public struct NativeBlock40_57 { public ulong count; }
    public struct NativeBlock40_58 { public ulong count; }
    public struct NativeBlock40_59 { public ulong count; }
    public struct NativeBlock40_60 { public ulong count; }
    public struct NativeBlock40_61 { public ulong count; }
    public struct NativeBlock40_62 { public ulong count; }
    public struct NativeBlock64_01 { }
    public struct NativeBlock64_02 { }
    public struct NativeBlock64_03 { }
    public struct NativeBlock64_04 { }
    public struct NativeBlock64_05 { }
    public struct NativeBlock64_06 { }
    public struct NativeBlock64_07 { }
    public struct NativeBlock64_08 { }
    public struct NativeBlock64_09 { }
    public struct NativeBlock64_14 { }
    public struct NativeBlock64_15 { }
    public struct NativeBlock64_16 { }
    public struct NativeBlock64_17 { }
    public struct NativeBlock64_18 { }
    public struct NativeBlock64_19 { }
    public struct NativeBlock64_20 { }
    public struct NativeBlock64_21 { }
    public struct NativeBlock64_22 { }
    public struct NativeBlock64_23 { }
    public struct NativeBlock64_24 { }
    public struct NativeBlock64_25 { }
    public struct NativeBlock64_26 { }
    public struct NativeBlock64_27 { }
    public struct NativeBlock64_28 { }
    public struct NativeBlock64_29 { }
    public struct NativeBlock64_30 { }
    public struct NativeBlock64_31 { }
    public struct NativeBlock64_32 { }
    public struct NativeBlock64_33 { }
    public struct NativeBlock64_34 { }
    public struct NativeBlock64_35 { }
    public struct NativeBlock64_36 { }
    public struct NativeBlock64_37 { }
    public struct NativeBlock64_38 { }
    public struct NativeBlock64_39 { }
    public struct NativeBlock64_40 { }
    public struct NativeBlock64_41 { }
    public struct NativeBlock64_42 { }
    public struct NativeBlock64_43 { }
    public struct NativeBlock64_44 { }
    public struct NativeBlock64_45 { }
    public struct NativeBlock64_46 { }
    public struct NativeBlock64_47 { }
    public struct NativeBlock64_48 { }
    public struct NativeBlock64_49 { }
    public struct NativeBlock64_50 { }
    public struct NativeBlock64_51 { }
    public struct NativeBlock64_52 { }
    public struct NativeBlock64_53 { }
    public struct NativeBlock64_54 { }
    public struct NativeBlock64_55 { }
    public struct NativeBlock64_56 { }
    public struct NativeBlock64_57 { }
    public struct NativeBlock64_58 { }
    public struct NativeBlock64_59 { }
    public struct NativeBlock64_60 { }
    public struct NativeBlock64_61 { }
    public struct NativeBlock64_62 { }
    public struct NativeBlock64_63 { }
    public struct NativeBlock64_64 { }
    public struct NativeBlock64_65 { }
    public struct NativeBlock64_66 { }
    public struct NativeBlock64_67 { }
    public struct OpaqueRecord20 { public ulong count; }
    public struct OpaqueRecord21 { public ulong count; }
    public unsafe struct OpaqueRecord24 { public void* data; public ulong count; }
    public struct OpaqueRecord25 { public ulong count; }
    public struct OpaqueRecord26 { public ulong count; }
    public unsafe struct OpaqueRecord27 { public void* data; public ulong count; }
    public struct OpaqueRecord28 { public ulong count; }
    public struct OpaqueRecord29 { public ulong count; }
    public struct OpaqueRecord30 { public ulong count; }
    public struct OpaqueRecord31 { public ulong count; }
    public unsafe struct OpaqueRecord36 { public OpaqueRecord38* data; }
    public unsafe struct OpaqueRecord37 { public OpaqueRecord39* data; }
    public unsafe struct OpaqueRecord38 { public void* data; }
    public unsafe struct OpaqueRecord39 { public void* data; }
    public struct OpaqueRecord40 { }
    public struct OpaqueRecord41 { }
    public struct OpaqueRecord42 { }
    public struct OpaqueRecord43 { }
    public struct OpaqueRecord44 { }
    public struct OpaqueRecord81 { }
    public struct OpaqueRecord82 { }
    public struct OpaqueRecord83 { }
    public struct OpaqueRecord84 { }
    public struct OpaqueRecord85 { }
    public struct OpaqueRecord86 { }
    public struct OpaqueRecord87 { }
    public struct aoi { public ulong count; }
    public unsafe struct array_all { public void* data; }
    public struct asi { public ulong count; }
    public struct asj { public ulong count; }
    public struct ask { public ulong count; }
    public struct asl { public ulong count; }
    public struct asm { public ulong count; }
    public struct asn { public ulong count; }
    public struct aso { public ulong count; }
    public struct asw { public ulong count; }
    public struct asy { public ulong count; }
    public struct ata { public ulong count; }
}

namespace FrameWork.OpenGL.resource
{
    public unsafe struct resource { fixed byte bytes[24]; }
    public unsafe struct @file { fixed byte bytes[40]; }
}
