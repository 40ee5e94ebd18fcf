// Stand-in for the native side of the bridge: the C++ standard library's structures (outside code).
// Containers hold their storage as first/last/end pointers; tags and allocators carry nothing.
namespace Standard
{
    /// <summary>
    /// Empty in this stub; the standard system_error carries an error code and a message.
    /// </summary>
    public struct _Container_base0 { }
    public struct _Fake_allocator { }
    public struct _Fake_proxy_ptr_impl { }
    public unsafe struct _Iterator_base12 { public void* _Myproxy, _Mynextiter; }
    public struct _One_then_variadic_args_t { }
    public struct _Zero_then_variadic_args_t { }
    public struct _Value_init_tag { }
    public struct gu { }
    public unsafe struct exception_ptr { public void* _Data1, _Data2; }
    public struct system_error { }
    /// <summary>
    /// Empty here; the standard ios_base holds format flags, stream state and a locale.
    /// </summary>
    public struct ios_base { public struct failure { } }
    public unsafe struct acr { public jy* storage; }
    public unsafe struct acs { public jr* storage; }
    public unsafe struct ame { public ulong* _Myfirst, _Mylast, _Myend; }
    public unsafe struct amf { public ame* storage; }
    public struct ami { }
    public struct aom { }
    public struct MemoryContext { }
    public unsafe struct jo { public void* _Myfirst, _Mylast, _Myend; }
    public unsafe struct jr { public void* _Myfirst, _Mylast, _Myend; }
    public unsafe struct jy { public void* _Myfirst, _Mylast, _Myend; }
    public unsafe struct kc { public void* _Myfirst, _Mylast, _Myend; }
    public struct ml { }
    public struct mm { }
    public unsafe struct mp { public struct _Bxty { public fixed char _Buf[8]; } public _Bxty _Bx; public ulong _Mysize, _Myres; }
    public unsafe struct mq { public struct _Bxty { public fixed sbyte _Buf[16]; } public _Bxty _Bx; public ulong _Mysize, _Myres; }
    public struct mx { }
    public struct nc { }
    public struct nq { }
    public struct ns { }
    public struct ny { }
    public struct ob { }
    public struct ou { }
    public struct ow { }
    public struct pd { }
    public struct pg { }
    public struct ym { }
}
