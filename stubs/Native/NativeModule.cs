// Stand-in for the native side of the bridge: its module-level functions and fields (outside code).
// Memory is unmanaged (AllocHGlobal/FreeHGlobal); destructors of structures that hold nothing do nothing.
using System;
using System.Runtime.InteropServices;
using Standard;
using FrameWork.OpenGL;
using FrameWork.OpenGL.resource;
using Processing.Switcher.device_state;
using Components.LiveSet.Preview.device;
using destination_type = Processing.Switcher.download2.output_description_type.destination_type;

public static unsafe class NativeModule
{
    public static long dpt, dpz, dzn, dzt;

    // Allocation and release.
    public static void* @new(ulong size) => (void*)Marshal.AllocHGlobal((IntPtr)(long)size);
    public static void* imc(ulong size) => (void*)Marshal.AllocHGlobal((IntPtr)(long)size);
    public static void delete(void* p, ulong size) => Marshal.FreeHGlobal((IntPtr)p);
    // Size-limit errors.
    public static void ihw() => throw new OverflowException("bad array new length");
    public static void jbq() => throw new ArgumentOutOfRangeException("_Newcapacity", "vector too long");

    /// <summary>
    /// This stub only clears the exception_ptr, unlike the runtime's __ExceptionPtrDestroy, which
    /// also drops its reference to the shared exception object and frees that object when it held
    /// the last reference.
    /// </summary>
    public static void __ExceptionPtrDestroy(void* p) => *(exception_ptr*)p = default;
    /// <summary>
    /// This stub copies the exception_ptr bit for bit, unlike the runtime's __ExceptionPtrCopy,
    /// which also adds a reference to the shared exception object so that both copies keep it
    /// alive.
    /// </summary>
    public static void __ExceptionPtrCopy(void* dst, void* src) => *(exception_ptr*)dst = *(exception_ptr*)src;

    // Containers: release the storage and leave the container empty.
    static void Tidy(void** v) { if (v[0] != null) delete(v[0], 0); v[0] = v[1] = v[2] = null; }
    public static void ijh(jy* v) => Tidy((void**)v);
    public static void ijj(kc* v) => Tidy((void**)v);
    public static void ing(jr* v) => Tidy((void**)v);
    public static void ipo(ame* v) => Tidy((void**)v);
    public static void ipp(ame* v, ulong capacity)
    {
        ulong size = (ulong)(v->_Mylast - v->_Myfirst);
        if (capacity <= (ulong)(v->_Myend - v->_Myfirst)) return;
        ulong* p = (ulong*)@new(capacity * 8);
        if (v->_Myfirst != null) Buffer.MemoryCopy(v->_Myfirst, p, capacity * 8, size * 8);
        Tidy((void**)v);
        v->_Myfirst = p; v->_Mylast = p + size; v->_Myend = p + capacity;
    }

    // Range moves, copies and fills; each returns the end of what it wrote.
    static void Copy(void* first, void* last, void* dest) => Buffer.MemoryCopy(first, dest, (byte*)last - (byte*)first, (byte*)last - (byte*)first);
    public static void inl(layer_desc* first, layer_desc* last, layer_desc* dest, nq* al) => Copy(first, last, dest);
    public static destination_type* inn(destination_type* first, destination_type* last, destination_type* dest, ns* al) { Copy(first, last, dest); return dest + (last - first); }
    public static overlay_data* inp(overlay_data* first, overlay_data* last, overlay_data* dest, ny* al) { Copy(first, last, dest); return dest + (last - first); }
    public static ulong* ise(ulong* first, ulong* last, ulong* dest, MemoryContext* al) { Copy(first, last, dest); return dest + (last - first); }
    public static ulong* jmj(ulong* dest, ulong count, ulong* val, MemoryContext* al) { for (ulong i = 0; i < count; i++) dest[i] = *val; return dest + count; }
    public static layer_desc* imd(layer_desc* dest, ulong count, nq* al) { for (ulong i = 0; i < count; i++) dest[i] = default; return dest + count; }
    public static void mlz(overlay_data* dst, overlay_data* src) => *dst = *src;
    public static void mlv(mp* s) => *s = default;
    public static void mlw(mq* s) => *s = default;

    // Array views take the data pointer of their source.
    public static void irz(array_all* from, OpaqueRecord38* to) => to->data = from->data;
    public static void isa(array_all* from, OpaqueRecord39* to) => to->data = from->data;
    public static void jme(OpaqueRecord36* from, OpaqueRecord24* to) => to->data = from->data;
    public static void jmf(OpaqueRecord37* from, OpaqueRecord27* to) => to->data = from->data;

    // Destructors and handle references of structures that hold nothing here.
    public static void mko(system_error* p) { }
    public static void mlj(tbar_data* p) { }
    public static void mlr(mp._Bxty* p) { }
    public static void mls(mq._Bxty* p) { }
    public static void mlx(overlay_data* p) { }
    public static void mma(long handle) { }
    public static void mmb(ulong handle) { }
    public static void mmh(FrameWork.Bitmaps.gi* p) { }
    public static void mmk(FrameWork.Communication3.implementation.address* p) { }
    public static void mmn(resource* p) { }
    public static void mnz(@file* p) { }

    // Element-count getters: each returns the count held by the structure it is given.
    public static ulong kux(NativeBlock40_05* p) => p->count;
    public static ulong kvc(NativeBlock40_03* p) => p->count;
    public static ulong kvh(NativeBlock40_04* p) => p->count;
    public static ulong kvm(NativeBlock40_01* p) => p->count;
    public static ulong kvr(NativeBlock40_02* p) => p->count;
    public static ulong kvt(NativeBlock40_35* p) => p->count;
    public static ulong kvy(NativeBlock40_33* p) => p->count;
    public static ulong kwd(NativeBlock40_34* p) => p->count;
    public static ulong kwi(NativeBlock40_31* p) => p->count;
    public static ulong kwn(NativeBlock40_32* p) => p->count;
    public static ulong kws(NativeBlock40_30* p) => p->count;
    public static ulong kwx(NativeBlock40_28* p) => p->count;
    public static ulong kxc(NativeBlock40_29* p) => p->count;
    public static ulong kxh(NativeBlock40_26* p) => p->count;
    public static ulong kxm(NativeBlock40_27* p) => p->count;
    public static ulong kxo(NativeBlock40_40* p) => p->count;
    public static ulong kxt(NativeBlock40_38* p) => p->count;
    public static ulong kxy(NativeBlock40_39* p) => p->count;
    public static ulong kyd(NativeBlock40_36* p) => p->count;
    public static ulong kyi(NativeBlock40_37* p) => p->count;
    public static ulong kyn(asi* p) => p->count;
    public static ulong kys(asj* p) => p->count;
    public static ulong kyu(aoi* p) => p->count;
    public static ulong kyz(ask* p) => p->count;
    public static ulong kze(asl* p) => p->count;
    public static ulong kzj(asm* p) => p->count;
    public static ulong kzo(asn* p) => p->count;
    public static ulong kzt(aso* p) => p->count;
    public static ulong kzv(NativeBlock40_21* p) => p->count;
    public static ulong laa(NativeBlock40_18* p) => p->count;
    public static ulong laf(NativeBlock40_19* p) => p->count;
    public static ulong lak(NativeBlock40_16* p) => p->count;
    public static ulong lap(NativeBlock40_20* p) => p->count;
    public static ulong lau(NativeBlock40_17* p) => p->count;
    public static ulong laz(NativeBlock40_14* p) => p->count;
    public static ulong lbe(NativeBlock40_15* p) => p->count;
    public static ulong lbj(asw* p) => p->count;
    public static ulong lbo(NativeBlock40_60* p) => p->count;
    public static ulong lbt(asy* p) => p->count;
    public static ulong lby(NativeBlock40_58* p) => p->count;
    public static ulong lcd(ata* p) => p->count;
    public static ulong lci(NativeBlock40_59* p) => p->count;
    public static ulong lcn(NativeBlock40_56* p) => p->count;
    public static ulong lcs(NativeBlock40_57* p) => p->count;
    public static ulong lcx(NativeBlock40_13* p) => p->count;
    public static ulong ldc(NativeBlock40_10* p) => p->count;
    public static ulong ldh(NativeBlock40_11* p) => p->count;
    public static ulong ldm(NativeBlock40_08* p) => p->count;
    public static ulong ldr(NativeBlock40_12* p) => p->count;
    public static ulong ldw(NativeBlock40_09* p) => p->count;
    public static ulong leb(NativeBlock40_06* p) => p->count;
    public static ulong leg(NativeBlock40_07* p) => p->count;
    public static ulong lel(NativeBlock40_55* p) => p->count;
    public static ulong leq(NativeBlock40_52* p) => p->count;
    public static ulong lew(NativeBlock40_53* p) => p->count;
    public static ulong lfb(NativeBlock40_51* p) => p->count;
    public static ulong lfg(NativeBlock40_54* p) => p->count;
    public static ulong lfl(NativeBlock40_49* p) => p->count;
    public static ulong lfq(NativeBlock40_50* p) => p->count;
    public static ulong lfv(NativeBlock40_48* p) => p->count;
    public static ulong lga(NativeBlock40_45* p) => p->count;
    public static ulong lgf(NativeBlock40_46* p) => p->count;
    public static ulong lgk(NativeBlock40_43* p) => p->count;
    public static ulong lgp(NativeBlock40_47* p) => p->count;
    public static ulong lgu(NativeBlock40_44* p) => p->count;
    public static ulong lgz(NativeBlock40_41* p) => p->count;
    public static ulong lhe(NativeBlock40_42* p) => p->count;
    public static ulong lja(OpaqueRecord20* p) => p->count;
    public static ulong ljc(OpaqueRecord21* p) => p->count;
    public static ulong lje(NativeBlock40_62* p) => p->count;
    public static ulong ljg(NativeBlock40_61* p) => p->count;
    public static ulong lji(OpaqueRecord24* p) => p->count;
    public static ulong ljk(OpaqueRecord25* p) => p->count;
    public static ulong ljm(OpaqueRecord26* p) => p->count;
    public static ulong ljo(OpaqueRecord27* p) => p->count;
    public static ulong ljq(OpaqueRecord28* p) => p->count;
    public static ulong ljs(OpaqueRecord29* p) => p->count;
    public static ulong lju(OpaqueRecord30* p) => p->count;
    public static ulong ljw(OpaqueRecord31* p) => p->count;
    public static ulong ljy(NativeBlock40_24* p) => p->count;
    public static ulong lka(NativeBlock40_25* p) => p->count;
    public static ulong lkc(NativeBlock40_22* p) => p->count;
    public static ulong lke(NativeBlock40_23* p) => p->count;
}
