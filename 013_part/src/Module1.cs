/*
 * Static helpers over native-layout structs passed by raw pointer, grouped in one partial class.
 * Element allocators check the count against a per-type limit, which is ulong.MaxValue divided by
 * the element size. They then multiply by the element size and pick a path by byte size: 4096 or
 * more goes to imc, 1 to 4095 goes to @new, and zero yields null. Destroy and delete wrappers pass
 * the object to a type-specific helper; the delete variants then free the block when bit 0 of
 * flags is set. Many members only return their argument or reinterpret a pointer. Others pick the
 * smaller or larger of two pointed-to values, choose a texture target code from dimensions, or
 * turn an element count into a byte count.
 */
using System.Runtime.InteropServices;

internal partial class Module1 {
    /// <summary>
    /// Returns the caller's address unchanged. No memory is obtained here, so the caller must
    /// already own at least size bytes at _Where. The size and tag arguments only select this
    /// overload.
    /// </summary>
    internal static unsafe void* PlacementNew(ulong size, void* _Where, ag.__clr_placement_new_t tag) {
        return _Where;
    }
    /// <summary>
    /// Teardown is left entirely to __ExceptionPtrDestroy; self is passed through as an untyped
    /// pointer.
    /// </summary>
    internal static unsafe void DestroyExceptionPtr(Standard.exception_ptr* self) {
        __ExceptionPtrDestroy((void*)self);
    }
    /// <summary>
    /// Copies through __ExceptionPtrCopy with the destination first and the source second. It
    /// returns self so that calls can be chained like an assignment.
    /// </summary>
    internal static unsafe Standard.exception_ptr* AssignExceptionPtr(Standard.exception_ptr* self, Standard.exception_ptr* _Rhs) {
        __ExceptionPtrCopy((void*)self, (void*)_Rhs);
        return self;
    }
    /// <summary>
    /// Copies only the first 8 bytes of _Right into self and returns self. Any bytes past the first
    /// 8 are left as they were.
    /// </summary>
    internal static unsafe Standard._Iterator_base12* CopyIteratorBase(Standard._Iterator_base12* self, Standard._Iterator_base12* _Right) {
        *(long*)self = *(long*)_Right;
        return self;
    }
    /// <summary>
    /// Same as the other placement overloads: no allocation, and _Where comes back unchanged.
    /// </summary>
    internal static unsafe void* PlacementNew(ulong size, void* _Where, ah.__clr_placement_new_t tag) {
        return _Where;
    }
    internal static unsafe void* PlacementNew(ulong _Size, void* _Where) {
        return _Where;
    }
    internal static long MaxLongValue() {
        return long.MaxValue;
    }
    internal static unsafe void* AllocateBytes(ulong _Bytes) {
        return @new(_Bytes);
    }
    /// <summary>
    /// Intentionally empty, like the two container-base helpers after it. For this base type,
    /// destroy, move and allocator binding have no state to touch.
    /// </summary>
    internal static unsafe void DisposeContainerBase(Standard._Container_base0* self) {
    }
    internal static unsafe void MoveContainerBase(Standard._Container_base0* self, Standard._Container_base0* other) {
    }
    internal static unsafe void BindContainerAllocator(Standard._Container_base0* self, Standard._Fake_allocator* allocator) {
    }
    /// <summary>
    /// Neither the allocator nor the container is recorded. self is returned as is, so a proxy
    /// built here holds nothing to release later.
    /// </summary>
    internal static unsafe Standard._Fake_proxy_ptr_impl* InitFakeProxyPtr(Standard._Fake_proxy_ptr_impl* self, Standard._Fake_allocator* allocator, Standard._Container_base0* container) {
        return self;
    }
    internal static unsafe void ResetFakeProxyPtr(Standard._Fake_proxy_ptr_impl* self) {
    }
    /// <summary>
    /// The ios failure object is handed to mko as a system_error pointer; this relies on both views
    /// sharing the same starting address.
    /// </summary>
    internal static unsafe void DestroyIosFailure(Standard.ios_base.failure* self) {
        mko((Standard.system_error*)self);
    }
    /// <summary>
    /// Overwrites the static dpt with the current value of dpz. Code that reads dpt sees the reset
    /// only after this runs.
    /// </summary>
    internal static void ResetCachedState() {
        dpt = dpz;
    }
    /// <summary>
    /// Copies the 8-byte handle from from into self. When that handle is nonzero it also passes it
    /// to mma, so a copy of a zero handle calls nothing. DestroyBorderImage is the counterpart, and
    /// it makes the matching mmb call for a nonzero handle.
    /// </summary>
    internal static unsafe Processing.Switcher.device_state.row_description.s__border_image* CopyBorderImage(Processing.Switcher.device_state.row_description.s__border_image* self, Processing.Switcher.device_state.row_description.s__border_image* from) {
        long handle = *(long*)from;
        *(long*)self = handle;
        if (handle != 0L) {
            mma(handle);
        }
        return self;
    }
    internal static unsafe void DestroyBorderImage(Processing.Switcher.device_state.row_description.s__border_image* self) {
        // The handle is read as unsigned, but only the zero test matters. A zero handle skips mmb,
        // so an object that was never set, or was copied from a zero handle, is torn down without
        // any call.
        ulong handle = (ulong)(*(long*)self);
        if (handle != 0uL) {
            mmb(handle);
        }
    }
    /// <summary>
    /// The entry is reinterpreted as tbar_data and torn down by mlj; the entry must start with that
    /// layout.
    /// </summary>
    internal static unsafe void DestroyDeviceStateEntry(Processing.Switcher.device_state.iw* self) {
        mlj((Processing.Switcher.device_state.tbar_data*)self);
    }
    /// <summary>
    /// Deleting-destructor pattern, also used by the Delete* methods below. mmh tears down the
    /// object first. Then, only when bit 0 of flags is set, the block is freed with a fixed size of
    /// 24 bytes. For example, flags = 1 destroys and frees, while flags = 0 only destroys. The
    /// original pointer is returned either way, even after it has been freed.
    /// </summary>
    internal static unsafe void* DeleteBitmap(FrameWork.Bitmaps.gi* self, uint flags) {
        mmh(self);
        if ((flags & 1u) != 0u) {
            delete((void*)self, 24uL);
        }
        return (void*)self;
    }
    /// <summary>
    /// Same pattern as DeleteBitmap: mmn does the teardown, and a 24-byte free follows when flags
    /// has bit 0 set.
    /// </summary>
    internal static unsafe void* DeleteGlResource(FrameWork.OpenGL.resource.resource* self, uint flags) {
        mmn(self);
        if ((flags & 1u) != 0u) {
            delete((void*)self, 24uL);
        }
        return (void*)self;
    }
    internal static unsafe void FreeJyStorage(Standard.jy* self) {
        ijh(self);
    }
    internal static unsafe void FreeKcStorage(Standard.kc* self) {
        ijj(self);
    }
    /// <summary>
    /// The ml and mp destroyers both end in mlr on the mp._Bxty view, and mm and mq both end in
    /// mls. The paired types share one teardown path.
    /// </summary>
    internal static unsafe void DestroyMlRange(Standard.ml* self) {
        mlr((Standard.mp._Bxty*)self);
    }
    internal static unsafe void DestroyMmRange(Standard.mm* self) {
        mls((Standard.mq._Bxty*)self);
    }
    internal static unsafe void DestroyMpRange(Standard.mp* self) {
        mlr((Standard.mp._Bxty*)self);
    }
    internal static unsafe void DestroyMqRange(Standard.mq* self) {
        mls((Standard.mq._Bxty*)self);
    }
    /// <summary>
    /// Empty on purpose: destroying a range of layer_desc values runs no per-element code, so
    /// _First and _Last are never read.
    /// </summary>
    internal static unsafe void NoOpDestroyLayerRange(Standard.jo* self, Components.LiveSet.Preview.device.layer_desc* _First, Components.LiveSet.Preview.device.layer_desc* _Last) {
    }
    /// <summary>
    /// Rebinding this allocator keeps no state from _Al; self comes back unchanged.
    /// NcAllocatorRebind works the same way.
    /// </summary>
    internal static unsafe Standard.mx* MxAllocatorRebind(Standard.mx* self, Standard.mx* _Al) {
        return self;
    }
    internal static unsafe Standard.nc* NcAllocatorRebind(Standard.nc* self, Standard.nc* _Al) {
        return self;
    }
    /// <summary>
    /// The Cast* helpers here only reinterpret the pointer as another struct type at the same
    /// address, with no check. The target layout must begin where the source does.
    /// </summary>
    internal static unsafe Standard.nq* CastToNq(Standard.jo* self) {
        return (Standard.nq*)self;
    }
    internal static unsafe Standard.ns* CastToNs(Standard.jr* self) {
        return (Standard.ns*)self;
    }
    internal static unsafe Standard.ny* CastToNy(Standard.jy* self) {
        return (Standard.ny*)self;
    }
    /// <summary>
    /// Returns the pointer, not the value. On a tie it returns _Left, so with both values at 7 the
    /// caller gets _Left.
    /// </summary>
    internal static unsafe ulong* MaxUlongPointer(ulong* _Left, ulong* _Right) {
        ulong* result;
        if (*_Left >= *_Right) {
            result = _Left;
        } else {
            result = _Right;
        }
        return result;
    }
    internal static unsafe Standard.ob* CastToOb(Standard.kc* self) {
        return (Standard.ob*)self;
    }
    internal static unsafe Standard.mx* CastToMx(Standard.ml* self) {
        return (Standard.mx*)self;
    }
    internal static unsafe Standard.mx* CastToMx2(Standard.ml* self) {
        return (Standard.mx*)self;
    }
    internal static unsafe char* AllocateCharBuffer(Standard.mx* self, ulong _Count) {
        if (_Count > 9223372036854775807uL) {
            ihw();
        }
        ulong byteCount = _Count * 2uL;
        void* result;
        if (byteCount >= 4096uL) {
            result = imc(byteCount);
        } else if (byteCount != 0uL) {
            result = @new(byteCount);
        } else {
            result = null;
        }
        return (char*)result;
    }
    internal static unsafe Standard.nc* CastToNc(Standard.mm* self) {
        return (Standard.nc*)self;
    }
    internal static unsafe Standard.nc* CastToNc2(Standard.mm* self) {
        return (Standard.nc*)self;
    }
    internal static unsafe sbyte* AllocateSByteBuffer(Standard.nc* self, ulong _Count) {
        void* result;
        if (_Count >= 4096uL) {
            result = imc(_Count);
        } else if (_Count != 0uL) {
            result = @new(_Count);
        } else {
            result = null;
        }
        return (sbyte*)result;
    }
    internal static unsafe Standard.nq* CastToNq(Standard.ou* self) {
        return (Standard.nq*)self;
    }
    internal static unsafe Standard.ns* CastToNs(Standard.ow* self) {
        return (Standard.ns*)self;
    }
    internal static unsafe Standard.ny* CastToNy(Standard.pd* self) {
        return (Standard.ny*)self;
    }
    internal static unsafe Standard.ob* CastToOb(Standard.pg* self) {
        return (Standard.ob*)self;
    }
    /// <summary>
    /// Reports long.MaxValue as the largest element count. This is the same bound
    /// AllocateCharBuffer checks before it doubles the count.
    /// </summary>
    internal static unsafe ulong MaxSizeMx(Standard.mx* allocator) {
        return 9223372036854775807uL;
    }
    internal static unsafe ulong MaxCountNc(Standard.nc* allocator) {
        return ulong.MaxValue;
    }
    /// <summary>
    /// Returns _Left unless _Right holds a strictly smaller value, so ties keep _Left. This matches
    /// MaxUlongPointer, which also keeps _Left on a tie.
    /// </summary>
    internal static unsafe ulong* MinUlongPointer(ulong* _Left, ulong* _Right) {
        ulong* result;
        if (*_Right >= *_Left) {
            result = _Left;
        } else {
            result = _Right;
        }
        return result;
    }
    /// <summary>
    /// The tag and _Val1 are ignored. The object is built by mlv on its mp view, so this overload
    /// behaves the same as building with no allocator argument.
    /// </summary>
    internal static unsafe Standard.ml* ConstructMlOneArg(Standard.ml* self, Standard._One_then_variadic_args_t tag, Standard.mx* _Val1) {
        mlv((Standard.mp*)self);
        return self;
    }
    internal static unsafe Standard.nc* ForwardNc(Standard.nc* _Arg) {
        return _Arg;
    }
    /// <summary>
    /// Both the one-argument and zero-argument overloads build through mlw on the mq view. The
    /// passed nc allocator has no effect.
    /// </summary>
    internal static unsafe Standard.mm* ConstructMmOneArg(Standard.mm* self, Standard._One_then_variadic_args_t tag, Standard.nc* _Val1) {
        mlw((Standard.mq*)self);
        return self;
    }
    internal static unsafe Standard.mm* ConstructMmZeroArg(Standard.mm* self, Standard._Zero_then_variadic_args_t tag) {
        mlw((Standard.mq*)self);
        return self;
    }
    internal static unsafe void DestroyLayerRangeAlloc(Components.LiveSet.Preview.device.layer_desc* _First, Components.LiveSet.Preview.device.layer_desc* _Last, Standard.nq* _Al) {
    }
    internal static unsafe void NoOpCharPointer(char** _Obj) {
    }
    /// <summary>
    /// Copies the 8-byte pointer value stored in source into _Obj. The characters it points to are
    /// not copied.
    /// </summary>
    internal static unsafe void AssignCharPointer(char** _Obj, char** source) {
        *(long*)_Obj = *(long*)source;
    }
    internal static unsafe char* ForwardCharPointer(char* _Ptr) {
        return _Ptr;
    }
    internal static unsafe void NoOpSBytePointer(sbyte** _Obj) {
    }
    internal static unsafe void AssignSBytePointer(sbyte** _Obj, sbyte** source) {
        *(long*)_Obj = *(long*)source;
    }
    internal static unsafe sbyte* ForwardSBytePointer(sbyte* _Ptr) {
        return _Ptr;
    }
    /// <summary>
    /// Same 8-byte pointer copy as AssignSBytePointer; only the address moves.
    /// </summary>
    internal static unsafe void CopySBytePointer(sbyte** _Obj, sbyte** source) {
        *(long*)_Obj = *(long*)source;
    }
    /// <summary>
    /// Returns the byte size of _Count chars at 2 bytes each. It uses the same long.MaxValue guard
    /// as AllocateCharBuffer, so for example 10 gives 20. Counts above the limit reach ihw before
    /// the multiply.
    /// </summary>
    internal static ulong CharBufferByteCount(ulong _Count) {
        if (_Count > 9223372036854775807uL) {
            ihw();
        }
        return _Count * 2uL;
    }
    internal static unsafe void* AllocateRawBytes(ulong _Bytes) {
        if (_Bytes >= 4096uL) {
            return imc(_Bytes);
        }
        if (_Bytes != 0uL) {
            return @new(_Bytes);
        }
        return null;
    }
    internal static unsafe Standard.mq* ForwardMq(Standard.mq* _Val) {
        return _Val;
    }
    internal static unsafe Standard.mq* ForwardMq2(Standard.mq* _Val) {
        return _Val;
    }
    internal static ulong IdentityCount(ulong _Count) {
        return _Count;
    }
    internal static unsafe void NoOpLayerRangeCopy(Standard.jo* self, Components.LiveSet.Preview.device.layer_desc* first, Components.LiveSet.Preview.device.layer_desc* last) {
    }
    /// <summary>
    /// Value-initializes _Count layer_desc slots starting at _Dest through imd. It passes self
    /// reinterpreted as the nq allocator and returns imd's result.
    /// </summary>
    internal static unsafe Components.LiveSet.Preview.device.layer_desc* UninitLayerRange(Standard.jo* self, Components.LiveSet.Preview.device.layer_desc* _Dest, ulong _Count, Standard._Value_init_tag tag) {
        return imd(_Dest, _Count, (Standard.nq*)self);
    }
    internal static unsafe Standard.ob* ForwardOb(Standard.ob* self) {
        return self;
    }
    internal static unsafe Standard.nc* ForwardNc2(Standard.nc* self) {
        return self;
    }
    internal static unsafe Standard.mx* ForwardMx(Standard.mx* _Arg) {
        return _Arg;
    }
    internal static unsafe Standard.nc* ForwardNc3(Standard.nc* _Arg) {
        return _Arg;
    }
    internal static unsafe Processing.Switcher.download2.output_description_type.destination_type* ForwardDestination(Processing.Switcher.download2.output_description_type.destination_type* _Ptr) {
        return _Ptr;
    }
    /// <summary>
    /// The allocator argument is ignored. The destination is torn down by mmk through its address
    /// view, which DestroyDestination and DeleteDestination share.
    /// </summary>
    internal static unsafe void DestroyDestinationEntry(Standard.ns* allocator, Processing.Switcher.download2.output_description_type.destination_type* _Ptr) {
        mmk((FrameWork.Communication3.implementation.address*)_Ptr);
    }
    internal static unsafe Processing.Switcher.device_state.overlay_data* ForwardOverlay(Processing.Switcher.device_state.overlay_data* _Ptr) {
        return _Ptr;
    }
    /// <summary>
    /// The allocator is ignored; mlx destroys the overlay in place. DeleteOverlay uses the same
    /// call before its optional 584-byte free.
    /// </summary>
    internal static unsafe void DestroyOverlayEntry(Standard.ny* allocator, Processing.Switcher.device_state.overlay_data* _Ptr) {
        mlx(_Ptr);
    }
    internal static unsafe char** ForwardCharPtrPtr(char** _Val) {
        return _Val;
    }
    internal static unsafe void* CharPtrPtrToVoid(char** _It) {
        return (void*)_It;
    }
    internal static unsafe char** ForwardCharPtrPtr2(char** _Arg) {
        return _Arg;
    }
    internal static unsafe sbyte** ForwardSBytePtrPtr(sbyte** _Val) {
        return _Val;
    }
    internal static unsafe void* SBytePtrPtrToVoid(sbyte** _It) {
        return (void*)_It;
    }
    internal static unsafe sbyte** ForwardSBytePtrPtr2(sbyte** _Arg) {
        return _Arg;
    }
    internal static unsafe sbyte** ForwardSBytePtrPtr3(sbyte** _Arg) {
        return _Arg;
    }
    internal static unsafe Processing.NDI.Plugins.Lib.URL.parser.KeyVal* ForwardKeyVal(Processing.NDI.Plugins.Lib.URL.parser.KeyVal* _Ptr) {
        return _Ptr;
    }
    /// <summary>
    /// Deleting-destructor pattern: mmk tears down the object, then the 24-byte block is freed when
    /// bit 0 of flags is set. This size matches the 24-byte stride used by AllocateDestinations.
    /// </summary>
    internal static unsafe void* DeleteDestination(Processing.Switcher.download2.output_description_type.destination_type* self, uint flags) {
        mmk((FrameWork.Communication3.implementation.address*)self);
        if ((flags & 1u) != 0u) {
            delete((void*)self, 24uL);
        }
        return (void*)self;
    }
    /// <summary>
    /// Frees 584 bytes when bit 0 of flags is set. This matches the per-element size that
    /// AllocateOverlays multiplies by.
    /// </summary>
    internal static unsafe void* DeleteOverlay(Processing.Switcher.device_state.overlay_data* self, uint flags) {
        mlx(self);
        if ((flags & 1u) != 0u) {
            delete((void*)self, 584uL);
        }
        return (void*)self;
    }
    internal static unsafe void DestroyDestination(Processing.Switcher.download2.output_description_type.destination_type* self) {
        mmk((FrameWork.Communication3.implementation.address*)self);
    }
    internal static unsafe void NoOpYm(Standard.ym* self) {
    }
    /// <summary>
    /// Moves the layer_desc range [_First, _Last) to _Dest through inl with self as the nq
    /// allocator. MoveLayerRangeTagged does the same and ignores its tag.
    /// </summary>
    internal static unsafe void MoveLayerRange(Standard.jo* self, Components.LiveSet.Preview.device.layer_desc* _First, Components.LiveSet.Preview.device.layer_desc* _Last, Components.LiveSet.Preview.device.layer_desc* _Dest) {
        inl(_First, _Last, _Dest, (Standard.nq*)self);
    }
    /// <summary>
    /// 461168601842738790 is ulong.MaxValue / 40, rounded down, so the largest allowed count times
    /// 40 bytes still fits in a ulong. AllocateLayerDescs and LayerBytesCount enforce the same
    /// bound.
    /// </summary>
    internal static unsafe ulong MaxLayerCount(Standard.jo* self) {
        return 461168601842738790uL;
    }
    internal static unsafe Components.LiveSet.Preview.device.layer_desc* AllocateLayerDescs(Standard.nq* self, ulong _Count) {
        if (_Count > 461168601842738790uL) {
            ihw();
        }
        ulong byteCount = _Count * 40uL;
        void* result;
        if (byteCount >= 4096uL) {
            result = imc(byteCount);
        } else if (byteCount != 0uL) {
            result = @new(byteCount);
        } else {
            result = null;
        }
        return (Components.LiveSet.Preview.device.layer_desc*)result;
    }
    internal static unsafe void DestroyJr(Standard.jr* self) {
        ing(self);
    }
    internal static unsafe Processing.Switcher.download2.output_description_type.destination_type* AllocateDestinations(Standard.ns* self, ulong _Count) {
        if (_Count > 768614336404564650uL) {
            ihw();
        }
        ulong byteCount = _Count * 24uL;
        void* result;
        if (byteCount >= 4096uL) {
            result = imc(byteCount);
        } else if (byteCount != 0uL) {
            result = @new(byteCount);
        } else {
            result = null;
        }
        return (Processing.Switcher.download2.output_description_type.destination_type*)result;
    }
    internal static unsafe Processing.Switcher.device_state.overlay_data* AllocateOverlays(Standard.ny* self, ulong _Count) {
        if (_Count > 31586890537173889uL) {
            ihw();
        }
        ulong byteCount = _Count * 584uL;
        void* result;
        if (byteCount >= 4096uL) {
            result = imc(byteCount);
        } else if (byteCount != 0uL) {
            result = @new(byteCount);
        } else {
            result = null;
        }
        return (Processing.Switcher.device_state.overlay_data*)result;
    }
    internal static unsafe Standard.nq* CastToNq2(Standard.jo* self) {
        return (Standard.nq*)self;
    }
    internal static unsafe void MoveLayerRangeTagged(Standard.jo* self, Components.LiveSet.Preview.device.layer_desc* _First, Components.LiveSet.Preview.device.layer_desc* _Last, Components.LiveSet.Preview.device.layer_desc* _Dest, Standard.gu tag) {
        inl(_First, _Last, _Dest, (Standard.nq*)self);
    }
    internal static unsafe ulong MaxLayerCountNq(Standard.nq* allocator) {
        return 461168601842738790uL;
    }
    internal static unsafe Standard.ns* CastToNs2(Standard.jr* self) {
        return (Standard.ns*)self;
    }
    internal static unsafe Standard.ny* CastToNy2(Standard.jy* self) {
        return (Standard.ny*)self;
    }
    internal static unsafe Standard.nq* CastToNq2(Standard.ou* self) {
        return (Standard.nq*)self;
    }
    internal static unsafe Standard.ns* CastToNs2(Standard.ow* self) {
        return (Standard.ns*)self;
    }
    internal static unsafe Standard.ny* CastToNy2(Standard.pd* self) {
        return (Standard.ny*)self;
    }
    /// <summary>
    /// Returns the byte size of a layer_desc range with the same guard as AllocateLayerDescs; for
    /// example, 5 gives 200.
    /// </summary>
    internal static ulong LayerBytesCount(ulong _Count) {
        if (_Count > 461168601842738790uL) {
            ihw();
        }
        return _Count * 40uL;
    }
    /// <summary>
    /// For example, 10 destinations give 240 bytes; the guard is the same one AllocateDestinations
    /// uses.
    /// </summary>
    internal static ulong DestinationBytesCount(ulong _Count) {
        if (_Count > 768614336404564650uL) {
            ihw();
        }
        return _Count * 24uL;
    }
    /// <summary>
    /// For example, 3 overlays give 1752 bytes; counts above the 584-byte limit reach ihw first.
    /// </summary>
    internal static ulong OverlayBytesCount(ulong _Count) {
        if (_Count > 31586890537173889uL) {
            ihw();
        }
        return _Count * 584uL;
    }
    /// <summary>
    /// Reads the element pointer stored at _It; the iterator itself is not advanced.
    /// </summary>
    internal static unsafe Components.LiveSet.Preview.device.layer_desc* DereferenceLayerIter(Components.LiveSet.Preview.device.layer_desc** _It) {
        return *_It;
    }
    internal static unsafe Processing.Switcher.download2.output_description_type.destination_type* DereferenceDestinationIter(Processing.Switcher.download2.output_description_type.destination_type** _It) {
        return *_It;
    }
    internal static unsafe Processing.Switcher.device_state.overlay_data* DereferenceOverlayIter(Processing.Switcher.device_state.overlay_data** _It) {
        return *_It;
    }
    internal static unsafe Components.LiveSet.Preview.device.layer_desc* ForwardLayer(Components.LiveSet.Preview.device.layer_desc* _Ptr) {
        return _Ptr;
    }
    internal static unsafe Components.LiveSet.Preview.device.layer_desc* ForwardLayer2(Components.LiveSet.Preview.device.layer_desc* _Arg) {
        return _Arg;
    }
    internal static unsafe void* LayerToVoid(Components.LiveSet.Preview.device.layer_desc* _It) {
        return (void*)_It;
    }
    internal static unsafe void* DestinationToVoid(Processing.Switcher.download2.output_description_type.destination_type* _It) {
        return (void*)_It;
    }
    internal static unsafe void* OverlayToVoid(Processing.Switcher.device_state.overlay_data* _It) {
        return (void*)_It;
    }
    internal static unsafe Components.LiveSet.Preview.device.layer_desc* ForwardLayer3(Components.LiveSet.Preview.device.layer_desc* _Arg) {
        return _Arg;
    }
    internal static unsafe Processing.Switcher.download2.output_description_type.destination_type* ForwardDestination2(Processing.Switcher.download2.output_description_type.destination_type* _Arg) {
        return _Arg;
    }
    internal static unsafe Processing.Switcher.device_state.overlay_data* ForwardOverlay2(Processing.Switcher.device_state.overlay_data* _Arg) {
        return _Arg;
    }
    /// <summary>
    /// The allocator is ignored; mlz writes source into the slot at _Ptr.
    /// </summary>
    internal static unsafe void AssignOverlayRange(Standard.ny* allocator, Processing.Switcher.device_state.overlay_data* _Ptr, Processing.Switcher.device_state.overlay_data* source) {
        mlz(_Ptr, source);
    }
    /// <summary>
    /// The first 8 bytes of self hold a pointer to the owned jy storage. It is freed through ijh
    /// only when nonzero, so an empty holder makes no call. DestroyAcs does the same for jr storage
    /// through ing.
    /// </summary>
    internal static unsafe void DestroyAcr(Standard.acr* self) {
        ulong storage = (ulong)(*(long*)self);
        if (storage != 0uL) {
            ijh((Standard.jy*)storage);
        }
    }
    internal static unsafe void DestroyAcs(Standard.acs* self) {
        ulong storage = (ulong)(*(long*)self);
        if (storage != 0uL) {
            ing((Standard.jr*)storage);
        }
    }
    internal static unsafe Standard.ns* ForwardNsAllocator(Standard.ns* self, Standard.ns* _Al) {
        return self;
    }
    internal static unsafe Standard.ny* ForwardNyAllocator(Standard.ny* self, Standard.ny* _Al) {
        return self;
    }
    /// <summary>
    /// Returns whatever inn returns after moving [_First, _Last) to _Dest with self as the ns
    /// allocator. MoveOverlays follows the same pattern through inp.
    /// </summary>
    internal static unsafe Processing.Switcher.download2.output_description_type.destination_type* MoveDestinations(Standard.jr* self, Processing.Switcher.download2.output_description_type.destination_type* _First, Processing.Switcher.download2.output_description_type.destination_type* _Last, Processing.Switcher.download2.output_description_type.destination_type* _Dest) {
        return inn(_First, _Last, _Dest, (Standard.ns*)self);
    }
    internal static unsafe Processing.Switcher.device_state.overlay_data* MoveOverlays(Standard.jy* self, Processing.Switcher.device_state.overlay_data* _First, Processing.Switcher.device_state.overlay_data* _Last, Processing.Switcher.device_state.overlay_data* _Dest) {
        return inp(_First, _Last, _Dest, (Standard.ny*)self);
    }
    internal static unsafe Standard.ns* ForwardNs(Standard.ns* _Arg) {
        return _Arg;
    }
    internal static unsafe Standard.ny* ForwardNy(Standard.ny* _Arg) {
        return _Arg;
    }
    internal static unsafe void* PlacementNew(ulong size, void* _Where, af.__clr_placement_new_t tag) {
        return _Where;
    }
    /// <summary>
    /// Copies the current dzt into the static dzn; nothing else changes.
    /// </summary>
    internal static void ResetCachedHandle() {
        dzn = dzt;
    }
    /// <summary>
    /// Deleting-destructor pattern with a 40-byte block: mnz does the teardown, and the free runs
    /// only when bit 0 of flags is set.
    /// </summary>
    internal static unsafe void* DeleteFile(FrameWork.OpenGL.resource.@file* self, uint flags) {
        mnz(self);
        if ((flags & 1u) != 0u) {
            delete((void*)self, 40uL);
        }
        return (void*)self;
    }
    internal static unsafe void DestroyAme(Standard.ame* self) {
        ipo(self);
    }
    /// <summary>
    /// Treats the first 8 bytes as a pointer to an ame and passes it to ipo only when nonzero.
    /// DestroyAme passes self to ipo directly, with no check.
    /// </summary>
    internal static unsafe void DestroyAmf(Standard.amf* self) {
        ulong storage = (ulong)(*(long*)self);
        if (storage != 0uL) {
            ipo((Standard.ame*)storage);
        }
    }
    internal static unsafe Standard.MemoryContext* CastToAmg(Standard.ame* self) {
        return (Standard.MemoryContext*)self;
    }
    internal static unsafe Standard.MemoryContext* ForwardAmgAllocator(Standard.MemoryContext* self, Standard.MemoryContext* _Al) {
        return self;
    }
    internal static unsafe Standard.MemoryContext* CastToAmg(Standard.ami* self) {
        return (Standard.MemoryContext*)self;
    }
    internal static unsafe Standard.MemoryContext* CastToAmg2(Standard.ame* self) {
        return (Standard.MemoryContext*)self;
    }
    internal static unsafe void NoOpUlongRange(Standard.ame* self, ulong* _First, ulong* _Last) {
    }
    internal static unsafe ulong* AllocateUlongs(Standard.MemoryContext* self, ulong _Count) {
        if (_Count > 2305843009213693951uL) {
            ihw();
        }
        ulong byteCount = _Count * 8uL;
        void* result;
        if (byteCount >= 4096uL) {
            result = imc(byteCount);
        } else if (byteCount != 0uL) {
            result = @new(byteCount);
        } else {
            result = null;
        }
        return (ulong*)result;
    }
    internal static unsafe Standard.MemoryContext* CastToAmg2(Standard.ami* self) {
        return (Standard.MemoryContext*)self;
    }
    /// <summary>
    /// Returns _Left on a tie, like the other Max helper; only a strictly larger *_Right picks
    /// _Right.
    /// </summary>
    internal static unsafe int* MaxIntPointer(int* _Left, int* _Right) {
        int* result;
        if (*_Left >= *_Right) {
            result = _Left;
        } else {
            result = _Right;
        }
        return result;
    }
    /// <summary>
    /// The helper receives the source first and the destination second, the reverse of this
    /// method's parameters. AssignAlz, AssignAop and AssignAoq follow the same reversed order.
    /// </summary>
    internal static unsafe void AssignAly(FrameWork.OpenGL.OpaqueRecord38* self, FrameWork.OpenGL.array_all* from) {
        irz(from, self);
    }
    internal static unsafe void AssignAlz(FrameWork.OpenGL.OpaqueRecord39* self, FrameWork.OpenGL.array_all* from) {
        isa(from, self);
    }
    /// <summary>
    /// Picks _Right only when *_Right &lt; *_Left is true. If either value is NaN the comparison is
    /// false, so _Left is returned.
    /// </summary>
    internal static unsafe float* MinFloatPointer(float* _Left, float* _Right) {
        float* result;
        if (*_Right < *_Left) {
            result = _Right;
        } else {
            result = _Left;
        }
        return result;
    }
    internal static unsafe int* MinIntPointer(int* _Left, int* _Right) {
        int* result;
        if (*_Right >= *_Left) {
            result = _Left;
        } else {
            result = _Right;
        }
        return result;
    }
    /// <summary>
    /// Returns ise's result after moving [_First, _Last) to _Dest, with self reinterpreted as the
    /// MemoryContext allocator.
    /// </summary>
    internal static unsafe ulong* MoveUlongs(Standard.ame* self, ulong* _First, ulong* _Last, ulong* _Dest) {
        return ise(_First, _Last, _Dest, (Standard.MemoryContext*)self);
    }
    internal static unsafe void NoOpUlongRangeAlloc(ulong* _First, ulong* _Last, Standard.MemoryContext* _Al) {
    }
    /// <summary>
    /// Gives 8 bytes per element; for example, 100 gives 800. Counts above ulong.MaxValue / 8 reach
    /// ihw before the multiply.
    /// </summary>
    internal static ulong UlongByteCount(ulong _Count) {
        if (_Count > 2305843009213693951uL) {
            ihw();
        }
        return _Count * 8uL;
    }
    /// <summary>
    /// Reads the first 8 bytes of self as the base of the ulong array and offsets it by _Pos
    /// elements, 8 bytes each. For example, _Pos = 3 gives base + 24 bytes. There is no bounds
    /// check, and UlongAt2 is identical.
    /// </summary>
    internal static unsafe ulong* UlongAt(Standard.ame* self, ulong _Pos) {
        return *(ulong**)self + _Pos;
    }
    internal static unsafe ulong* UlongAt2(Standard.ame* self, ulong _Pos) {
        return *(ulong**)self + _Pos;
    }
    /// <summary>
    /// The branch order decides the result. zres == -6 wins first, whatever yres or is_array are.
    /// Next, yres == 1 with zres == 1 gives a single code that ignores is_array. Any other zres ==
    /// 1 picks between two codes by is_array, and every remaining depth picks between two more. For
    /// example, (64, 64, 1, false) gives 3553, while (64, 64, 8, true) gives 35866.
    /// </summary>
    internal static uint GlTextureTarget(int xres, int yres, int zres, [MarshalAs(UnmanagedType.U1)] bool is_array) {
        uint result;
        if (zres == -6) {
            result = 34067u;
        } else if (yres == 1 && zres == 1) {
            result = 3552u;
        } else if (zres == 1) {
            result = (uint)((!is_array) ? 3553 : 35864);
        } else {
            result = (uint)((!is_array) ? 32879 : 35866);
        }
        return result;
    }
    /// <summary>
    /// Same decision table as GlTextureTarget, and it returns the same code for the same inputs.
    /// </summary>
    internal static uint GlTextureTarget2(int xres, int yres, int zres, [MarshalAs(UnmanagedType.U1)] bool is_array) {
        uint result;
        if (zres == -6) {
            result = 34067u;
        } else if (yres == 1 && zres == 1) {
            result = 3552u;
        } else if (zres == 1) {
            result = (uint)((!is_array) ? 3553 : 35864);
        } else {
            result = (uint)((!is_array) ? 32879 : 35866);
        }
        return result;
    }
    internal static unsafe Standard.MemoryContext* ForwardAmg(Standard.MemoryContext* _Arg) {
        return _Arg;
    }
    internal static unsafe ulong* DereferenceUlongIter(ulong** _It) {
        return *_It;
    }
    internal static unsafe void NoOpAom(Standard.aom* self) {
    }
    internal static unsafe Standard.MemoryContext* ForwardAmg2(Standard.MemoryContext* self) {
        return self;
    }
    internal static unsafe void AssignAop(FrameWork.OpenGL.OpaqueRecord24* self, FrameWork.OpenGL.OpaqueRecord36* from) {
        jme(from, self);
    }
    internal static unsafe void AssignAoq(FrameWork.OpenGL.OpaqueRecord27* self, FrameWork.OpenGL.OpaqueRecord37* from) {
        jmf(from, self);
    }
    internal static unsafe ulong* ForwardUlong(ulong* _Ptr) {
        return _Ptr;
    }
    internal static unsafe ulong* DereferenceUlongPtr(ulong** _Val) {
        return *_Val;
    }
    internal static int IdentityDepth(int z) {
        return z;
    }
    /// <summary>
    /// Divides by 4 and rounds up, for example y = 5 gives 2, y = 8 gives 2, y = 9 gives 3 and y =
    /// 0 gives 0. BlockColumnsFromWidth applies the same rounding to x.
    /// </summary>
    internal static int BlockRowsFromHeight(int y) {
        return (y + 3) / 4;
    }
    internal static int BlockColumnsFromWidth(int x) {
        return (x + 3) / 4;
    }
    internal static int IdentityDepth2(int z) {
        return z;
    }
    internal static int BlockRowsFromHeight2(int y) {
        return (y + 3) / 4;
    }
    internal static int BlockColumnsFromWidth2(int x) {
        return (x + 3) / 4;
    }
    /// <summary>
    /// Capacities above ulong.MaxValue / 8 are sent to jbq first. The new capacity is always passed
    /// to ipp afterwards.
    /// </summary>
    internal static unsafe void ReserveUlongs(Standard.ame* self, ulong _Newcapacity) {
        if (_Newcapacity > 2305843009213693951uL) {
            jbq();
        }
        ipp(self, _Newcapacity);
    }
    /// <summary>
    /// Returns jmj's result for writing _Count copies of *_Val starting at _Dest, with self as the
    /// MemoryContext allocator.
    /// </summary>
    internal static unsafe ulong* FillUlongs(Standard.ame* self, ulong* _Dest, ulong _Count, ulong* _Val) {
        return jmj(_Dest, _Count, _Val, (Standard.MemoryContext*)self);
    }
    internal static unsafe ulong MaxUlongCount(Standard.ame* self) {
        return 2305843009213693951uL;
    }
    internal static unsafe ulong MaxUlongCount(Standard.MemoryContext* allocator) {
        return 2305843009213693951uL;
    }
    /// <summary>
    /// Every UnitCount and UnitCount2 overload returns the constant 1, whatever self holds.
    /// </summary>
    internal static unsafe int UnitCount(FrameWork.OpenGL.NativeBlock64_23* self) {
        return 1;
    }
    internal static unsafe int UnitCount2(FrameWork.OpenGL.NativeBlock64_23* self) {
        return 1;
    }
    internal static unsafe int UnitCount(FrameWork.OpenGL.NativeBlock64_28* self) {
        return 1;
    }
    internal static unsafe int UnitCount2(FrameWork.OpenGL.NativeBlock64_28* self) {
        return 1;
    }
    internal static unsafe int UnitCount(FrameWork.OpenGL.NativeBlock64_61* self) {
        return 1;
    }
    internal static unsafe int UnitCount2(FrameWork.OpenGL.NativeBlock64_61* self) {
        return 1;
    }
    internal static unsafe int UnitCount(FrameWork.OpenGL.NativeBlock64_09* self) {
        return 1;
    }
    internal static unsafe int UnitCount2(FrameWork.OpenGL.NativeBlock64_09* self) {
        return 1;
    }
    internal static unsafe ulong* ForwardUlong2(ulong* _Arg) {
        return _Arg;
    }
    /// <summary>
    /// Copies the 8 bytes at source into _Ptr; the allocator argument is not used.
    /// </summary>
    internal static unsafe void AssignUlong(Standard.MemoryContext* allocator, ulong* _Ptr, ulong* source) {
        *(long*)_Ptr = *(long*)source;
    }
    internal static unsafe Standard.MemoryContext* ForwardAmg3(Standard.MemoryContext* _Arg) {
        return _Arg;
    }
    /// <summary>
    /// Stride-1 overloads return the helper's element count as the byte count, unchanged.
    /// </summary>
    internal static unsafe ulong ByteSizeStride1(FrameWork.OpenGL.NativeBlock40_05* self) {
        return kux(self);
    }
    internal static unsafe ulong ByteSizeStride1(FrameWork.OpenGL.NativeBlock40_03* self) {
        return kvc(self);
    }
    /// <summary>
    /// The helper's count is scaled by the element stride in the method name; for example, 10
    /// elements at stride 2 give 20 bytes. The other ByteSizeStride overloads differ only in helper
    /// and stride.
    /// </summary>
    internal static unsafe ulong ByteSizeStride2(FrameWork.OpenGL.NativeBlock40_04* self) {
        return kvh(self) * 2uL;
    }
    internal static unsafe ulong ByteSizeStride2(FrameWork.OpenGL.NativeBlock40_01* self) {
        return kvm(self) * 2uL;
    }
    /// <summary>
    /// Stride 4: a count of 256 gives 1024 bytes.
    /// </summary>
    internal static unsafe ulong ByteSizeStride4(FrameWork.OpenGL.NativeBlock40_02* self) {
        return kvr(self) * 4uL;
    }
    internal static unsafe ulong ByteSizeStride1(FrameWork.OpenGL.NativeBlock40_35* self) {
        return kvt(self);
    }
    internal static unsafe ulong ByteSizeStride1(FrameWork.OpenGL.NativeBlock40_33* self) {
        return kvy(self);
    }
    internal static unsafe ulong ByteSizeStride2(FrameWork.OpenGL.NativeBlock40_34* self) {
        return kwd(self) * 2uL;
    }
    internal static unsafe ulong ByteSizeStride2(FrameWork.OpenGL.NativeBlock40_31* self) {
        return kwi(self) * 2uL;
    }
    internal static unsafe ulong ByteSizeStride4(FrameWork.OpenGL.NativeBlock40_32* self) {
        return kwn(self) * 4uL;
    }
    internal static unsafe ulong ByteSizeStride1(FrameWork.OpenGL.NativeBlock40_30* self) {
        return kws(self);
    }
    internal static unsafe ulong ByteSizeStride1(FrameWork.OpenGL.NativeBlock40_28* self) {
        return kwx(self);
    }
    internal static unsafe ulong ByteSizeStride2(FrameWork.OpenGL.NativeBlock40_29* self) {
        return kxc(self) * 2uL;
    }
    internal static unsafe ulong ByteSizeStride2(FrameWork.OpenGL.NativeBlock40_26* self) {
        return kxh(self) * 2uL;
    }
    internal static unsafe ulong ByteSizeStride4(FrameWork.OpenGL.NativeBlock40_27* self) {
        return kxm(self) * 4uL;
    }
    internal static unsafe ulong ByteSizeStride2(FrameWork.OpenGL.NativeBlock40_40* self) {
        return kxo(self) * 2uL;
    }
    internal static unsafe ulong ByteSizeStride2(FrameWork.OpenGL.NativeBlock40_38* self) {
        return kxt(self) * 2uL;
    }
    internal static unsafe ulong ByteSizeStride4(FrameWork.OpenGL.NativeBlock40_39* self) {
        return kxy(self) * 4uL;
    }
    internal static unsafe ulong ByteSizeStride4(FrameWork.OpenGL.NativeBlock40_36* self) {
        return kyd(self) * 4uL;
    }
    /// <summary>
    /// Stride 8: a count of 16 gives 128 bytes.
    /// </summary>
    internal static unsafe ulong ByteSizeStride8(FrameWork.OpenGL.NativeBlock40_37* self) {
        return kyi(self) * 8uL;
    }
    internal static unsafe ulong ByteSizeStride4(FrameWork.OpenGL.asi* self) {
        return kyn(self) * 4uL;
    }
    internal static unsafe ulong ByteSizeStride4(FrameWork.OpenGL.asj* self) {
        return kys(self) * 4uL;
    }
    internal static unsafe ulong ByteSizeStride8(FrameWork.OpenGL.aoi* self) {
        return kyu(self) * 8uL;
    }
    internal static unsafe ulong ByteSizeStride8(FrameWork.OpenGL.ask* self) {
        return kyz(self) * 8uL;
    }
    /// <summary>
    /// Stride 16: a count of 4 gives 64 bytes.
    /// </summary>
    internal static unsafe ulong ByteSizeStride16(FrameWork.OpenGL.asl* self) {
        return kze(self) * 16uL;
    }
    internal static unsafe ulong ByteSizeStride16(FrameWork.OpenGL.asm* self) {
        return kzj(self) * 16uL;
    }
    internal static unsafe ulong ByteSizeStride8(FrameWork.OpenGL.asn* self) {
        return kzo(self) * 8uL;
    }
    internal static unsafe ulong ByteSizeStride16(FrameWork.OpenGL.aso* self) {
        return kzt(self) * 16uL;
    }
    internal static unsafe ulong ByteSizeStride4(FrameWork.OpenGL.NativeBlock40_21* self) {
        return kzv(self) * 4uL;
    }
    internal static unsafe ulong ByteSizeStride4(FrameWork.OpenGL.NativeBlock40_18* self) {
        return laa(self) * 4uL;
    }
    internal static unsafe ulong ByteSizeStride8(FrameWork.OpenGL.NativeBlock40_19* self) {
        return laf(self) * 8uL;
    }
    internal static unsafe ulong ByteSizeStride8(FrameWork.OpenGL.NativeBlock40_16* self) {
        return lak(self) * 8uL;
    }
    internal static unsafe ulong ByteSizeStride16(FrameWork.OpenGL.NativeBlock40_20* self) {
        return lap(self) * 16uL;
    }
    internal static unsafe ulong ByteSizeStride16(FrameWork.OpenGL.NativeBlock40_17* self) {
        return lau(self) * 16uL;
    }
    internal static unsafe ulong ByteSizeStride8(FrameWork.OpenGL.NativeBlock40_14* self) {
        return laz(self) * 8uL;
    }
    internal static unsafe ulong ByteSizeStride16(FrameWork.OpenGL.NativeBlock40_15* self) {
        return lbe(self) * 16uL;
    }
    /// <summary>
    /// Stride 3: a count of 100 gives 300 bytes.
    /// </summary>
    internal static unsafe ulong ByteSizeStride3(FrameWork.OpenGL.asw* self) {
        return lbj(self) * 3uL;
    }
    internal static unsafe ulong ByteSizeStride3(FrameWork.OpenGL.NativeBlock40_60* self) {
        return lbo(self) * 3uL;
    }
    /// <summary>
    /// Stride 6: a count of 10 gives 60 bytes.
    /// </summary>
    internal static unsafe ulong ByteSizeStride6(FrameWork.OpenGL.asy* self) {
        return lbt(self) * 6uL;
    }
    internal static unsafe ulong ByteSizeStride6(FrameWork.OpenGL.NativeBlock40_58* self) {
        return lby(self) * 6uL;
    }
    /// <summary>
    /// Stride 12: a count of 10 gives 120 bytes.
    /// </summary>
    internal static unsafe ulong ByteSizeStride12(FrameWork.OpenGL.ata* self) {
        return lcd(self) * 12uL;
    }
    internal static unsafe ulong ByteSizeStride12(FrameWork.OpenGL.NativeBlock40_59* self) {
        return lci(self) * 12uL;
    }
    internal static unsafe ulong ByteSizeStride6(FrameWork.OpenGL.NativeBlock40_56* self) {
        return lcn(self) * 6uL;
    }
    internal static unsafe ulong ByteSizeStride12(FrameWork.OpenGL.NativeBlock40_57* self) {
        return lcs(self) * 12uL;
    }
    internal static unsafe ulong ByteSizeStride3(FrameWork.OpenGL.NativeBlock40_13* self) {
        return lcx(self) * 3uL;
    }
    internal static unsafe ulong ByteSizeStride3(FrameWork.OpenGL.NativeBlock40_10* self) {
        return ldc(self) * 3uL;
    }
    internal static unsafe ulong ByteSizeStride6(FrameWork.OpenGL.NativeBlock40_11* self) {
        return ldh(self) * 6uL;
    }
    /// <summary>
    /// Like every other ByteSizeStride overload, this has no overflow check on the multiply; a
    /// count large enough to exceed ulong.MaxValue wraps around.
    /// </summary>
    internal static unsafe ulong ByteSizeStride6(FrameWork.OpenGL.NativeBlock40_08* self) {
        return ldm(self) * 6uL;
    }
}
