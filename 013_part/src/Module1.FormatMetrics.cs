/*
 * Converts element counts taken from native records into byte sizes and provides small helpers
 * that move 64-bit values and addresses between native memory locations. Each size helper passes
 * its record pointer to one accessor and multiplies the result by a fixed width of 2, 4, 6, 8, 12
 * or 16, or returns it unscaled. A long run of int helpers either returns its argument as given or
 * counts how many groups of four cover it, rounding up. A final run ignores its record pointer and
 * returns the constant 1 or 4. No method stores state of its own between calls, so their results
 * depend only on their arguments and on what the accessors return.
 */
using FrameWork.OpenGL;
using Standard;

internal partial class Module1
{
	/// <summary>
	/// Multiplies the count that ldr returns for this record by a 12-byte width, so a count of 5
	/// gives 5 * 12 = 60 bytes and a count of 0 gives 0. The pointer is passed on as it is, so any
	/// null or bounds rule for it belongs to ldr.
	/// </summary>
	internal static unsafe ulong ByteSize12A(NativeBlock40_12* a)
	{
		// No bound is placed on the product here, so a very large count follows the build's
		// checked or unchecked arithmetic setting rather than any limit in this method.
		return ldr(a) * 12;
	}

	/// <summary>
	/// Uses the same 12-byte width as ByteSize12A, but for NativeBlock40_09 records read through
	/// ldw. For example, 3 elements give 36 bytes.
	/// </summary>
	internal static unsafe ulong ByteSize12B(NativeBlock40_09* a)
	{
		return ldw(a) * 12;
	}

	/// <summary>
	/// Multiplies by 6, so a count of 7 gives 42 bytes. Unlike the power-of-two widths used
	/// elsewhere in this file, this factor cannot be expressed as a bit shift.
	/// </summary>
	internal static unsafe ulong ByteSize6A(NativeBlock40_06* a)
	{
		return leb(a) * 6;
	}

	/// <summary>
	/// Third 12-byte scaling, here for NativeBlock40_07 records read through leg. For example, 10
	/// elements give 120 bytes.
	/// </summary>
	internal static unsafe ulong ByteSize12C(NativeBlock40_07* a)
	{
		return leg(a) * 12;
	}

	/// <summary>
	/// Two bytes per element, so a count of 100 gives 200 bytes. Halving the result recovers the
	/// count exactly, because the product is always even.
	/// </summary>
	internal static unsafe ulong ByteSize2A(NativeBlock40_55* a)
	{
		return lel(a) * 2;
	}

	/// <summary>
	/// Same 2-byte width as ByteSize2A, applied to the value that leq returns for NativeBlock40_52.
	/// </summary>
	internal static unsafe ulong ByteSize2B(NativeBlock40_52* a)
	{
		return leq(a) * 2;
	}

	/// <summary>
	/// Four bytes per element, so a count of 9 gives 36 bytes.
	/// </summary>
	internal static unsafe ulong ByteSize4A(NativeBlock40_53* a)
	{
		return lew(a) * 4;
	}

	/// <summary>
	/// Same 4-byte rule for NativeBlock40_51 through lfb. A count of 1 gives 4, and each further
	/// element adds 4.
	/// </summary>
	internal static unsafe ulong ByteSize4B(NativeBlock40_51* a)
	{
		return lfb(a) * 4;
	}

	/// <summary>
	/// Eight bytes per element, so a count of 4 gives 32 bytes.
	/// </summary>
	internal static unsafe ulong ByteSize8A(NativeBlock40_54* a)
	{
		return lfg(a) * 8;
	}

	internal static unsafe ulong ByteSize4C(NativeBlock40_49* a)
	{
		return lfl(a) * 4;
	}

	/// <summary>
	/// Same 8-byte rule as ByteSize8A for NativeBlock40_50 through lfq.
	/// </summary>
	internal static unsafe ulong ByteSize8B(NativeBlock40_50* a)
	{
		return lfq(a) * 8;
	}

	/// <summary>
	/// Returns lfv's value with no multiplier, which is the same as a width of 1. Callers therefore
	/// receive the result in whatever unit lfv reports.
	/// </summary>
	internal static unsafe ulong RawSizeA(NativeBlock40_48* a)
	{
		return lfv(a);
	}

	/// <summary>
	/// Unscaled like RawSizeA, but reads the value from NativeBlock40_45 through lga.
	/// </summary>
	internal static unsafe ulong RawSizeB(NativeBlock40_45* a)
	{
		return lga(a);
	}

	/// <summary>
	/// Returns to the 2-byte width. A count of 50 gives 100 bytes.
	/// </summary>
	internal static unsafe ulong ByteSize2C(NativeBlock40_46* a)
	{
		return lgf(a) * 2;
	}

	internal static unsafe ulong ByteSize2D(NativeBlock40_43* a)
	{
		return lgk(a) * 2;
	}

	/// <summary>
	/// 4-byte width again. A count of 256 gives 1024 bytes.
	/// </summary>
	internal static unsafe ulong ByteSize4D(NativeBlock40_47* a)
	{
		return lgp(a) * 4;
	}

	internal static unsafe ulong ByteSize4E(NativeBlock40_44* a)
	{
		return lgu(a) * 4;
	}

	/// <summary>
	/// 2-byte width for NativeBlock40_41 through lgz.
	/// </summary>
	internal static unsafe ulong ByteSize2E(NativeBlock40_41* a)
	{
		return lgz(a) * 2;
	}

	internal static unsafe ulong ByteSize4F(NativeBlock40_42* a)
	{
		return lhe(a) * 4;
	}

	/// <summary>
	/// From here some sizes come from OpaqueRecord types rather than NativeBlock40 types. The
	/// scaling rule is unchanged at 4 bytes per element, so a count of 3 gives 12.
	/// </summary>
	internal static unsafe ulong ByteSize4G(OpaqueRecord20* a)
	{
		return lja(a) * 4;
	}

	/// <summary>
	/// Two bytes per element, read from OpaqueRecord21 through ljc.
	/// </summary>
	internal static unsafe ulong ByteSize2F(OpaqueRecord21* a)
	{
		return ljc(a) * 2;
	}

	/// <summary>
	/// The 2-byte width applies again, here to NativeBlock40_62 and NativeBlock40_61 in this method
	/// and the next.
	/// </summary>
	internal static unsafe ulong ByteSize2G(NativeBlock40_62* a)
	{
		return lje(a) * 2;
	}

	internal static unsafe ulong ByteSize2H(NativeBlock40_61* a)
	{
		return ljg(a) * 2;
	}

	/// <summary>
	/// Eight bytes per element, so a count of 6 gives 48 bytes.
	/// </summary>
	internal static unsafe ulong ByteSize8C(OpaqueRecord24* a)
	{
		return lji(a) * 8;
	}

	internal static unsafe ulong ByteSize8D(OpaqueRecord25* a)
	{
		return ljk(a) * 8;
	}

	/// <summary>
	/// Sixteen bytes per element, so a count of 2 gives 32 bytes and each extra element adds 16.
	/// </summary>
	internal static unsafe ulong ByteSize16A(OpaqueRecord26* a)
	{
		return ljm(a) * 16;
	}

	internal static unsafe ulong ByteSize16B(OpaqueRecord27* a)
	{
		return ljo(a) * 16;
	}

	internal static unsafe ulong ByteSize16C(OpaqueRecord28* a)
	{
		return ljq(a) * 16;
	}

	/// <summary>
	/// 8-byte width for OpaqueRecord29 through ljs. This sits between two 16-byte helpers, so check
	/// the factor before copying a neighbouring helper.
	/// </summary>
	internal static unsafe ulong ByteSize8E(OpaqueRecord29* a)
	{
		return ljs(a) * 8;
	}

	internal static unsafe ulong ByteSize16D(OpaqueRecord30* a)
	{
		return lju(a) * 16;
	}

	/// <summary>
	/// 8-byte width for OpaqueRecord31 through ljw.
	/// </summary>
	internal static unsafe ulong ByteSize8F(OpaqueRecord31* a)
	{
		return ljw(a) * 8;
	}

	/// <summary>
	/// Last group of size helpers, all 16 bytes per element, reading from NativeBlock40_24, _25,
	/// _22 and _23 through ljy, lka, lkc and lke.
	/// </summary>
	internal static unsafe ulong ByteSize16E(NativeBlock40_24* a)
	{
		return ljy(a) * 16;
	}

	internal static unsafe ulong ByteSize16F(NativeBlock40_25* a)
	{
		return lka(a) * 16;
	}

	internal static unsafe ulong ByteSize16G(NativeBlock40_22* a)
	{
		return lkc(a) * 16;
	}

	/// <summary>
	/// Same 16-byte rule; a count of 64 gives 1024 bytes.
	/// </summary>
	internal static unsafe ulong ByteSize16H(NativeBlock40_23* a)
	{
		return lke(a) * 16;
	}

	/// <summary>
	/// Reads the first 8 bytes at a as a signed 64-bit integer and returns that value as an
	/// OpaqueRecord38 address. The record's leading field is thus treated as a pointer to another
	/// record. a must point to at least 8 readable bytes, and the loaded address is returned
	/// without any null or range check.
	/// </summary>
	internal static unsafe OpaqueRecord38* ReinterpretPointerA(OpaqueRecord36* a)
	{
		// Casting to long* fixes the read at 8 bytes, whatever the declared layout of
		// OpaqueRecord36.
		return (OpaqueRecord38*)*(long*)a;
	}

	/// <summary>
	/// Same 8-byte load as ReinterpretPointerA, here for OpaqueRecord37 sources and OpaqueRecord39
	/// results.
	/// </summary>
	internal static unsafe OpaqueRecord39* ReinterpretPointerB(OpaqueRecord37* a)
	{
		return (OpaqueRecord39*)*(long*)a;
	}

	/// <summary>
	/// Returns the incoming address typed as void*. No memory is read, so a null _It comes back as
	/// null.
	/// </summary>
	internal static unsafe void* VoidPointerFromUlong(ulong* _It)
	{
		return _It;
	}

	/// <summary>
	/// Returns _Arg unchanged. Neither the address nor the ulong it points to is read or altered,
	/// so null passes through.
	/// </summary>
	internal static unsafe ulong* IdentityUlongPointer(ulong* _Arg)
	{
		return _Arg;
	}

	/// <summary>
	/// Copies the 8 bytes at a into the 8 bytes at _Ptr, and both pointers must reach at least 8
	/// accessible bytes. Reading through long* instead of ulong* leaves the bits unchanged, so a
	/// value such as ulong.MaxValue arrives intact at _Ptr.
	/// </summary>
	internal static unsafe void CopyLongThroughPointers(MemoryContext* context, ulong* _Ptr, ulong* a)
	{
		// The value is loaded into a local before the store. When _Ptr and a are the same address,
		// the memory therefore ends up unchanged.
		long a2 = *(long*)a;
		*(long*)_Ptr = a2;
	}

	/// <summary>
	/// Returns z as given, including zero and negative values. Each PassInt method is followed by
	/// two ceiling-division helpers, which forms repeating groups of three up to PassInt11.
	/// </summary>
	internal static int PassInt01(int z)
	{
		return  z;
	}

	/// <summary>
	/// Counts how many groups of four cover y, rounding up. Adding 3 before the integer division
	/// turns any remainder into one more group. For example, y = 5 gives (5 + 3) / 4 = 2, y = 4
	/// gives 7 / 4 = 1, and y = 0 gives 0.
	/// </summary>
	internal static int CeilDiv4Int01(int y)
	{
		// Integer division truncates toward zero, so y = -1 gives 2 / 4 = 0 and y = -5 gives -2 /
		// 4 = 0. For y above int.MaxValue - 3, the sum y + 3 leaves the int range and, in an
		// unchecked context, wraps to a negative value.
		return  (y + 3) / 4;
	}

	/// <summary>
	/// Same formula as CeilDiv4Int01, applied to x. The inputs 1, 2, 3 and 4 all give 1, and 8
	/// gives 11 / 4 = 2.
	/// </summary>
	internal static int CeilDiv4Int02(int x)
	{
		return  (x + 3) / 4;
	}

	/// <summary>
	/// Opens the second group of three and, like PassInt01, returns its argument as given.
	/// </summary>
	internal static int PassInt02(int z)
	{
		return  z;
	}

	/// <summary>
	/// Same rounding-up division. For example, y = 13 gives 16 / 4 = 4 and y = 12 gives 15 / 4 = 3.
	/// </summary>
	internal static int CeilDiv4Int03(int y)
	{
		return  (y + 3) / 4;
	}

	internal static int CeilDiv4Int04(int x)
	{
		return  (x + 3) / 4;
	}

	internal static int PassInt03(int z)
	{
		return  z;
	}

	internal static int CeilDiv4Int05(int y)
	{
		return  (y + 3) / 4;
	}

	internal static int CeilDiv4Int06(int x)
	{
		return  (x + 3) / 4;
	}

	/// <summary>
	/// Fourth pass-through in the repeating group pattern.
	/// </summary>
	internal static int PassInt04(int z)
	{
		return  z;
	}

	internal static int CeilDiv4Int07(int y)
	{
		// For y = 1 the result is 4 / 4 = 1, so any positive input yields at least 1.
		return  (y + 3) / 4;
	}

	internal static int CeilDiv4Int08(int x)
	{
		return  (x + 3) / 4;
	}

	internal static int PassInt05(int z)
	{
		return  z;
	}

	/// <summary>
	/// Same ceiling division. For example, y = 17 gives 20 / 4 = 5.
	/// </summary>
	internal static int CeilDiv4Int09(int y)
	{
		return  (y + 3) / 4;
	}

	internal static int CeilDiv4Int10(int x)
	{
		return  (x + 3) / 4;
	}

	internal static int PassInt06(int z)
	{
		return  z;
	}

	internal static int CeilDiv4Int11(int y)
	{
		return  (y + 3) / 4;
	}

	internal static int CeilDiv4Int12(int x)
	{
		return  (x + 3) / 4;
	}

	internal static int PassInt07(int z)
	{
		return  z;
	}

	/// <summary>
	/// The rule is unchanged in later groups: y = 100 gives 103 / 4 = 25, exactly a quarter because
	/// 100 is a multiple of four.
	/// </summary>
	internal static int CeilDiv4Int13(int y)
	{
		return  (y + 3) / 4;
	}

	internal static int CeilDiv4Int14(int x)
	{
		return  (x + 3) / 4;
	}

	internal static int PassInt08(int z)
	{
		return  z;
	}

	internal static int CeilDiv4Int15(int y)
	{
		return  (y + 3) / 4;
	}

	internal static int CeilDiv4Int16(int x)
	{
		return  (x + 3) / 4;
	}

	internal static int PassInt09(int z)
	{
		return  z;
	}

	/// <summary>
	/// For example, y = 2 gives 5 / 4 = 1 and y = 6 gives 9 / 4 = 2.
	/// </summary>
	internal static int CeilDiv4Int17(int y)
	{
		return  (y + 3) / 4;
	}

	internal static int CeilDiv4Int18(int x)
	{
		return  (x + 3) / 4;
	}

	internal static int PassInt10(int z)
	{
		return  z;
	}

	internal static int CeilDiv4Int19(int y)
	{
		return  (y + 3) / 4;
	}

	internal static int CeilDiv4Int20(int x)
	{
		// Last ceiling helper in the sequence, using the same (x + 3) / 4 rule.
		return  (x + 3) / 4;
	}

	/// <summary>
	/// Final pass-through. It closes the sequence without being followed by another pair of
	/// division helpers.
	/// </summary>
	internal static int PassInt11(int z)
	{
		return  z;
	}

	/// <summary>
	/// Returns y unchanged. EchoInt001 through EchoInt212 all have this shape and return their
	/// single argument as given. Their parameter names cycle through y, x and z across consecutive
	/// methods, which has no effect on the result.
	/// </summary>
	internal static int EchoInt001(int y)
	{
		return  y;
	}

	internal static int EchoInt002(int x)
	{
		return  x;
	}

	internal static int EchoInt003(int z)
	{
		return  z;
	}

	internal static int EchoInt004(int y)
	{
		return  y;
	}

	internal static int EchoInt005(int x)
	{
		return  x;
	}

	internal static int EchoInt006(int z)
	{
		return  z;
	}

	internal static int EchoInt007(int y)
	{
		return  y;
	}

	internal static int EchoInt008(int x)
	{
		return  x;
	}

	internal static int EchoInt009(int z)
	{
		return  z;
	}

	internal static int EchoInt010(int y)
	{
		return  y;
	}

	internal static int EchoInt011(int x)
	{
		return  x;
	}

	internal static int EchoInt012(int z)
	{
		return  z;
	}

	internal static int EchoInt013(int y)
	{
		return  y;
	}

	internal static int EchoInt014(int x)
	{
		return  x;
	}

	internal static int EchoInt015(int z)
	{
		return  z;
	}

	internal static int EchoInt016(int y)
	{
		return  y;
	}

	internal static int EchoInt017(int x)
	{
		return  x;
	}

	internal static int EchoInt018(int z)
	{
		return  z;
	}

	internal static int EchoInt019(int y)
	{
		return  y;
	}

	internal static int EchoInt020(int x)
	{
		return  x;
	}

	internal static int EchoInt021(int z)
	{
		return  z;
	}

	internal static int EchoInt022(int y)
	{
		return  y;
	}

	internal static int EchoInt023(int x)
	{
		return  x;
	}

	internal static int EchoInt024(int z)
	{
		return  z;
	}

	internal static int EchoInt025(int y)
	{
		return  y;
	}

	internal static int EchoInt026(int x)
	{
		return  x;
	}

	internal static int EchoInt027(int z)
	{
		return  z;
	}

	internal static int EchoInt028(int y)
	{
		// No arithmetic is applied, so extreme values such as int.MinValue and int.MaxValue come
		// back exactly as passed.
		return  y;
	}

	internal static int EchoInt029(int x)
	{
		return  x;
	}

	internal static int EchoInt030(int z)
	{
		return  z;
	}

	internal static int EchoInt031(int y)
	{
		return  y;
	}

	internal static int EchoInt032(int x)
	{
		return  x;
	}

	internal static int EchoInt033(int z)
	{
		return  z;
	}

	internal static int EchoInt034(int y)
	{
		return  y;
	}

	internal static int EchoInt035(int x)
	{
		return  x;
	}

	internal static int EchoInt036(int z)
	{
		return  z;
	}

	internal static int EchoInt037(int y)
	{
		return  y;
	}

	internal static int EchoInt038(int x)
	{
		return  x;
	}

	internal static int EchoInt039(int z)
	{
		return  z;
	}

	internal static int EchoInt040(int y)
	{
		return  y;
	}

	internal static int EchoInt041(int x)
	{
		return  x;
	}

	internal static int EchoInt042(int z)
	{
		return  z;
	}

	internal static int EchoInt043(int y)
	{
		return  y;
	}

	internal static int EchoInt044(int x)
	{
		return  x;
	}

	internal static int EchoInt045(int z)
	{
		return  z;
	}

	internal static int EchoInt046(int y)
	{
		return  y;
	}

	internal static int EchoInt047(int x)
	{
		return  x;
	}

	internal static int EchoInt048(int z)
	{
		return  z;
	}

	internal static int EchoInt049(int y)
	{
		return  y;
	}

	internal static int EchoInt050(int x)
	{
		return  x;
	}

	internal static int EchoInt051(int z)
	{
		return  z;
	}

	internal static int EchoInt052(int y)
	{
		return  y;
	}

	internal static int EchoInt053(int x)
	{
		return  x;
	}

	internal static int EchoInt054(int z)
	{
		return  z;
	}

	internal static int EchoInt055(int y)
	{
		return  y;
	}

	internal static int EchoInt056(int x)
	{
		return  x;
	}

	internal static int EchoInt057(int z)
	{
		return  z;
	}

	internal static int EchoInt058(int y)
	{
		return  y;
	}

	internal static int EchoInt059(int x)
	{
		return  x;
	}

	internal static int EchoInt060(int z)
	{
		return  z;
	}

	internal static int EchoInt061(int y)
	{
		return  y;
	}

	internal static int EchoInt062(int x)
	{
		return  x;
	}

	internal static int EchoInt063(int z)
	{
		return  z;
	}

	internal static int EchoInt064(int y)
	{
		return  y;
	}

	internal static int EchoInt065(int x)
	{
		return  x;
	}

	internal static int EchoInt066(int z)
	{
		return  z;
	}

	internal static int EchoInt067(int y)
	{
		return  y;
	}

	internal static int EchoInt068(int x)
	{
		// Same pass-through. A result of 0 here only means the caller passed 0.
		return  x;
	}

	internal static int EchoInt069(int z)
	{
		return  z;
	}

	internal static int EchoInt070(int y)
	{
		return  y;
	}

	internal static int EchoInt071(int x)
	{
		return  x;
	}

	internal static int EchoInt072(int z)
	{
		return  z;
	}

	internal static int EchoInt073(int y)
	{
		return  y;
	}

	internal static int EchoInt074(int x)
	{
		return  x;
	}

	internal static int EchoInt075(int z)
	{
		return  z;
	}

	internal static int EchoInt076(int y)
	{
		return  y;
	}

	internal static int EchoInt077(int x)
	{
		return  x;
	}

	internal static int EchoInt078(int z)
	{
		return  z;
	}

	internal static int EchoInt079(int y)
	{
		return  y;
	}

	internal static int EchoInt080(int x)
	{
		return  x;
	}

	internal static int EchoInt081(int z)
	{
		return  z;
	}

	internal static int EchoInt082(int y)
	{
		return  y;
	}

	internal static int EchoInt083(int x)
	{
		return  x;
	}

	internal static int EchoInt084(int z)
	{
		return  z;
	}

	internal static int EchoInt085(int y)
	{
		return  y;
	}

	internal static int EchoInt086(int x)
	{
		return  x;
	}

	internal static int EchoInt087(int z)
	{
		return  z;
	}

	internal static int EchoInt088(int y)
	{
		return  y;
	}

	internal static int EchoInt089(int x)
	{
		return  x;
	}

	internal static int EchoInt090(int z)
	{
		return  z;
	}

	internal static int EchoInt091(int y)
	{
		return  y;
	}

	internal static int EchoInt092(int x)
	{
		return  x;
	}

	internal static int EchoInt093(int z)
	{
		return  z;
	}

	internal static int EchoInt094(int y)
	{
		return  y;
	}

	internal static int EchoInt095(int x)
	{
		return  x;
	}

	internal static int EchoInt096(int z)
	{
		return  z;
	}

	internal static int EchoInt097(int y)
	{
		return  y;
	}

	internal static int EchoInt098(int x)
	{
		return  x;
	}

	internal static int EchoInt099(int z)
	{
		return  z;
	}

	internal static int EchoInt100(int y)
	{
		return  y;
	}

	internal static int EchoInt101(int x)
	{
		return  x;
	}

	internal static int EchoInt102(int z)
	{
		return  z;
	}

	internal static int EchoInt103(int y)
	{
		return  y;
	}

	internal static int EchoInt104(int x)
	{
		return  x;
	}

	internal static int EchoInt105(int z)
	{
		return  z;
	}

	internal static int EchoInt106(int y)
	{
		return  y;
	}

	internal static int EchoInt107(int x)
	{
		return  x;
	}

	internal static int EchoInt108(int z)
	{
		// Returns its argument as given, like every other EchoInt method.
		return  z;
	}

	internal static int EchoInt109(int y)
	{
		return  y;
	}

	internal static int EchoInt110(int x)
	{
		return  x;
	}

	internal static int EchoInt111(int z)
	{
		return  z;
	}

	internal static int EchoInt112(int y)
	{
		return  y;
	}

	internal static int EchoInt113(int x)
	{
		return  x;
	}

	internal static int EchoInt114(int z)
	{
		return  z;
	}

	internal static int EchoInt115(int y)
	{
		return  y;
	}

	internal static int EchoInt116(int x)
	{
		return  x;
	}

	internal static int EchoInt117(int z)
	{
		return  z;
	}

	internal static int EchoInt118(int y)
	{
		return  y;
	}

	internal static int EchoInt119(int x)
	{
		return  x;
	}

	internal static int EchoInt120(int z)
	{
		return  z;
	}

	internal static int EchoInt121(int y)
	{
		return  y;
	}

	internal static int EchoInt122(int x)
	{
		return  x;
	}

	internal static int EchoInt123(int z)
	{
		return  z;
	}

	internal static int EchoInt124(int y)
	{
		return  y;
	}

	internal static int EchoInt125(int x)
	{
		return  x;
	}

	internal static int EchoInt126(int z)
	{
		return  z;
	}

	internal static int EchoInt127(int y)
	{
		return  y;
	}

	internal static int EchoInt128(int x)
	{
		return  x;
	}

	internal static int EchoInt129(int z)
	{
		return  z;
	}

	internal static int EchoInt130(int y)
	{
		return  y;
	}

	internal static int EchoInt131(int x)
	{
		return  x;
	}

	internal static int EchoInt132(int z)
	{
		return  z;
	}

	internal static int EchoInt133(int y)
	{
		return  y;
	}

	internal static int EchoInt134(int x)
	{
		return  x;
	}

	internal static int EchoInt135(int z)
	{
		return  z;
	}

	internal static int EchoInt136(int y)
	{
		return  y;
	}

	internal static int EchoInt137(int x)
	{
		return  x;
	}

	internal static int EchoInt138(int z)
	{
		return  z;
	}

	internal static int EchoInt139(int y)
	{
		return  y;
	}

	internal static int EchoInt140(int x)
	{
		return  x;
	}

	internal static int EchoInt141(int z)
	{
		return  z;
	}

	internal static int EchoInt142(int y)
	{
		return  y;
	}

	internal static int EchoInt143(int x)
	{
		return  x;
	}

	internal static int EchoInt144(int z)
	{
		return  z;
	}

	internal static int EchoInt145(int y)
	{
		return  y;
	}

	internal static int EchoInt146(int x)
	{
		return  x;
	}

	internal static int EchoInt147(int z)
	{
		return  z;
	}

	internal static int EchoInt148(int y)
	{
		// Same identity behaviour, and negative values keep their sign.
		return  y;
	}

	internal static int EchoInt149(int x)
	{
		return  x;
	}

	internal static int EchoInt150(int z)
	{
		return  z;
	}

	internal static int EchoInt151(int y)
	{
		return  y;
	}

	internal static int EchoInt152(int x)
	{
		return  x;
	}

	internal static int EchoInt153(int z)
	{
		return  z;
	}

	internal static int EchoInt154(int y)
	{
		return  y;
	}

	internal static int EchoInt155(int x)
	{
		return  x;
	}

	internal static int EchoInt156(int z)
	{
		return  z;
	}

	internal static int EchoInt157(int y)
	{
		return  y;
	}

	internal static int EchoInt158(int x)
	{
		return  x;
	}

	internal static int EchoInt159(int z)
	{
		return  z;
	}

	internal static int EchoInt160(int y)
	{
		return  y;
	}

	internal static int EchoInt161(int x)
	{
		return  x;
	}

	internal static int EchoInt162(int z)
	{
		return  z;
	}

	internal static int EchoInt163(int y)
	{
		return  y;
	}

	internal static int EchoInt164(int x)
	{
		return  x;
	}

	internal static int EchoInt165(int z)
	{
		return  z;
	}

	internal static int EchoInt166(int y)
	{
		return  y;
	}

	internal static int EchoInt167(int x)
	{
		return  x;
	}

	internal static int EchoInt168(int z)
	{
		return  z;
	}

	internal static int EchoInt169(int y)
	{
		return  y;
	}

	internal static int EchoInt170(int x)
	{
		return  x;
	}

	internal static int EchoInt171(int z)
	{
		return  z;
	}

	internal static int EchoInt172(int y)
	{
		return  y;
	}

	internal static int EchoInt173(int x)
	{
		return  x;
	}

	internal static int EchoInt174(int z)
	{
		return  z;
	}

	internal static int EchoInt175(int y)
	{
		return  y;
	}

	internal static int EchoInt176(int x)
	{
		return  x;
	}

	internal static int EchoInt177(int z)
	{
		return  z;
	}

	internal static int EchoInt178(int y)
	{
		return  y;
	}

	internal static int EchoInt179(int x)
	{
		return  x;
	}

	internal static int EchoInt180(int z)
	{
		return  z;
	}

	internal static int EchoInt181(int y)
	{
		return  y;
	}

	internal static int EchoInt182(int x)
	{
		return  x;
	}

	internal static int EchoInt183(int z)
	{
		return  z;
	}

	internal static int EchoInt184(int y)
	{
		return  y;
	}

	internal static int EchoInt185(int x)
	{
		return  x;
	}

	internal static int EchoInt186(int z)
	{
		return  z;
	}

	internal static int EchoInt187(int y)
	{
		return  y;
	}

	internal static int EchoInt188(int x)
	{
		// Pass-through with no range check, so any int is accepted.
		return  x;
	}

	internal static int EchoInt189(int z)
	{
		return  z;
	}

	internal static int EchoInt190(int y)
	{
		return  y;
	}

	internal static int EchoInt191(int x)
	{
		return  x;
	}

	internal static int EchoInt192(int z)
	{
		return  z;
	}

	internal static int EchoInt193(int y)
	{
		return  y;
	}

	internal static int EchoInt194(int x)
	{
		return  x;
	}

	internal static int EchoInt195(int z)
	{
		return  z;
	}

	internal static int EchoInt196(int y)
	{
		return  y;
	}

	internal static int EchoInt197(int x)
	{
		return  x;
	}

	internal static int EchoInt198(int z)
	{
		return  z;
	}

	internal static int EchoInt199(int y)
	{
		return  y;
	}

	internal static int EchoInt200(int x)
	{
		return  x;
	}

	internal static int EchoInt201(int z)
	{
		return  z;
	}

	internal static int EchoInt202(int y)
	{
		return  y;
	}

	internal static int EchoInt203(int x)
	{
		return  x;
	}

	internal static int EchoInt204(int z)
	{
		return  z;
	}

	internal static int EchoInt205(int y)
	{
		return  y;
	}

	internal static int EchoInt206(int x)
	{
		return  x;
	}

	internal static int EchoInt207(int z)
	{
		return  z;
	}

	internal static int EchoInt208(int y)
	{
		return  y;
	}

	internal static int EchoInt209(int x)
	{
		return  x;
	}

	internal static int EchoInt210(int z)
	{
		return  z;
	}

	internal static int EchoInt211(int y)
	{
		return  y;
	}

	/// <summary>
	/// Last of the identity helpers, returning x unchanged.
	/// </summary>
	internal static int EchoInt212(int x)
	{
		return  x;
	}

	/// <summary>
	/// Returns 1 without reading a, so the pointer may be null and is never dereferenced.
	/// ConstantOne001 to ConstantOne134 all return 1, and consecutive pairs take the same record
	/// pointer type, giving two such methods per type.
	/// </summary>
	internal static unsafe int ConstantOne001(OpaqueRecord40* a)
	{
		return 1;
	}

	internal static unsafe int ConstantOne002(OpaqueRecord40* a)
	{
		return 1;
	}

	internal static unsafe int ConstantOne003(OpaqueRecord41* a)
	{
		return 1;
	}

	internal static unsafe int ConstantOne004(OpaqueRecord41* a)
	{
		return 1;
	}

	internal static unsafe int ConstantOne005(OpaqueRecord42* a)
	{
		return 1;
	}

	internal static unsafe int ConstantOne006(OpaqueRecord42* a)
	{
		return 1;
	}

	internal static unsafe int ConstantOne007(OpaqueRecord43* a)
	{
		return 1;
	}

	internal static unsafe int ConstantOne008(OpaqueRecord43* a)
	{
		return 1;
	}

	internal static unsafe int ConstantOne009(OpaqueRecord44* a)
	{
		return 1;
	}

	internal static unsafe int ConstantOne010(OpaqueRecord44* a)
	{
		return 1;
	}

	/// <summary>
	/// Same constant 1, now for NativeBlock64 record types rather than OpaqueRecord types.
	/// </summary>
	internal static unsafe int ConstantOne011(NativeBlock64_21* a)
	{
		return 1;
	}

	internal static unsafe int ConstantOne012(NativeBlock64_21* a)
	{
		return 1;
	}

	internal static unsafe int ConstantOne013(NativeBlock64_22* a)
	{
		return 1;
	}

	internal static unsafe int ConstantOne014(NativeBlock64_22* a)
	{
		return 1;
	}

	internal static unsafe int ConstantOne015(NativeBlock64_19* a)
	{
		return 1;
	}

	internal static unsafe int ConstantOne016(NativeBlock64_19* a)
	{
		return 1;
	}

	internal static unsafe int ConstantOne017(NativeBlock64_20* a)
	{
		return 1;
	}

	internal static unsafe int ConstantOne018(NativeBlock64_20* a)
	{
		return 1;
	}

	internal static unsafe int ConstantOne019(NativeBlock64_18* a)
	{
		return 1;
	}

	internal static unsafe int ConstantOne020(NativeBlock64_18* a)
	{
		return 1;
	}

	internal static unsafe int ConstantOne021(NativeBlock64_16* a)
	{
		return 1;
	}

	internal static unsafe int ConstantOne022(NativeBlock64_16* a)
	{
		return 1;
	}

	internal static unsafe int ConstantOne023(NativeBlock64_17* a)
	{
		return 1;
	}

	internal static unsafe int ConstantOne024(NativeBlock64_17* a)
	{
		return 1;
	}

	internal static unsafe int ConstantOne025(NativeBlock64_14* a)
	{
		return 1;
	}

	internal static unsafe int ConstantOne026(NativeBlock64_14* a)
	{
		return 1;
	}

	internal static unsafe int ConstantOne027(NativeBlock64_15* a)
	{
		return 1;
	}

	internal static unsafe int ConstantOne028(NativeBlock64_15* a)
	{
		return 1;
	}

	internal static unsafe int ConstantOne029(NativeBlock64_26* a)
	{
		return 1;
	}

	internal static unsafe int ConstantOne030(NativeBlock64_26* a)
	{
		return 1;
	}

	internal static unsafe int ConstantOne031(NativeBlock64_27* a)
	{
		return 1;
	}

	internal static unsafe int ConstantOne032(NativeBlock64_27* a)
	{
		return 1;
	}

	internal static unsafe int ConstantOne033(NativeBlock64_24* a)
	{
		return 1;
	}

	internal static unsafe int ConstantOne034(NativeBlock64_24* a)
	{
		return 1;
	}

	internal static unsafe int ConstantOne035(NativeBlock64_25* a)
	{
		return 1;
	}

	internal static unsafe int ConstantOne036(NativeBlock64_25* a)
	{
		return 1;
	}

	/// <summary>
	/// Returns 1 for NativeBlock64_63, whatever the record holds.
	/// </summary>
	internal static unsafe int ConstantOne037(NativeBlock64_63* a)
	{
		return 1;
	}

	internal static unsafe int ConstantOne038(NativeBlock64_63* a)
	{
		return 1;
	}

	internal static unsafe int ConstantOne039(NativeBlock64_58* a)
	{
		return 1;
	}

	internal static unsafe int ConstantOne040(NativeBlock64_58* a)
	{
		return 1;
	}

	internal static unsafe int ConstantOne041(NativeBlock64_56* a)
	{
		return 1;
	}

	internal static unsafe int ConstantOne042(NativeBlock64_56* a)
	{
		return 1;
	}

	internal static unsafe int ConstantOne043(NativeBlock64_62* a)
	{
		return 1;
	}

	internal static unsafe int ConstantOne044(NativeBlock64_62* a)
	{
		return 1;
	}

	internal static unsafe int ConstantOne045(NativeBlock64_57* a)
	{
		return 1;
	}

	internal static unsafe int ConstantOne046(NativeBlock64_57* a)
	{
		return 1;
	}

	internal static unsafe int ConstantOne047(NativeBlock64_54* a)
	{
		return 1;
	}

	internal static unsafe int ConstantOne048(NativeBlock64_54* a)
	{
		return 1;
	}

	internal static unsafe int ConstantOne049(NativeBlock64_55* a)
	{
		return 1;
	}

	internal static unsafe int ConstantOne050(NativeBlock64_55* a)
	{
		return 1;
	}

	internal static unsafe int ConstantOne051(NativeBlock64_06* a)
	{
		return 1;
	}

	internal static unsafe int ConstantOne052(NativeBlock64_06* a)
	{
		return 1;
	}

	internal static unsafe int ConstantOne053(NativeBlock64_07* a)
	{
		return 1;
	}

	internal static unsafe int ConstantOne054(NativeBlock64_07* a)
	{
		return 1;
	}

	internal static unsafe int ConstantOne055(NativeBlock64_04* a)
	{
		return 1;
	}

	internal static unsafe int ConstantOne056(NativeBlock64_04* a)
	{
		return 1;
	}

	internal static unsafe int ConstantOne057(NativeBlock64_08* a)
	{
		return 1;
	}

	internal static unsafe int ConstantOne058(NativeBlock64_08* a)
	{
		return 1;
	}

	internal static unsafe int ConstantOne059(NativeBlock64_05* a)
	{
		return 1;
	}

	internal static unsafe int ConstantOne060(NativeBlock64_05* a)
	{
		return 1;
	}

	internal static unsafe int ConstantOne061(NativeBlock64_02* a)
	{
		return 1;
	}

	internal static unsafe int ConstantOne062(NativeBlock64_02* a)
	{
		return 1;
	}

	internal static unsafe int ConstantOne063(NativeBlock64_03* a)
	{
		return 1;
	}

	internal static unsafe int ConstantOne064(NativeBlock64_03* a)
	{
		return 1;
	}

	internal static unsafe int ConstantOne065(NativeBlock64_53* a)
	{
		return 1;
	}

	internal static unsafe int ConstantOne066(NativeBlock64_53* a)
	{
		return 1;
	}

	internal static unsafe int ConstantOne067(NativeBlock64_48* a)
	{
		return 1;
	}

	internal static unsafe int ConstantOne068(NativeBlock64_48* a)
	{
		return 1;
	}

	internal static unsafe int ConstantOne069(NativeBlock64_51* a)
	{
		return 1;
	}

	internal static unsafe int ConstantOne070(NativeBlock64_51* a)
	{
		return 1;
	}

	internal static unsafe int ConstantOne071(NativeBlock64_46* a)
	{
		return 1;
	}

	internal static unsafe int ConstantOne072(NativeBlock64_46* a)
	{
		return 1;
	}

	internal static unsafe int ConstantOne073(NativeBlock64_52* a)
	{
		return 1;
	}

	internal static unsafe int ConstantOne074(NativeBlock64_52* a)
	{
		return 1;
	}

	internal static unsafe int ConstantOne075(NativeBlock64_47* a)
	{
		return 1;
	}

	internal static unsafe int ConstantOne076(NativeBlock64_47* a)
	{
		return 1;
	}

	internal static unsafe int ConstantOne077(NativeBlock64_44* a)
	{
		return 1;
	}

	internal static unsafe int ConstantOne078(NativeBlock64_44* a)
	{
		return 1;
	}

	internal static unsafe int ConstantOne079(NativeBlock64_45* a)
	{
		return 1;
	}

	internal static unsafe int ConstantOne080(NativeBlock64_45* a)
	{
		return 1;
	}

	/// <summary>
	/// Constant 1 regardless of the NativeBlock64_01 contents.
	/// </summary>
	internal static unsafe int ConstantOne081(NativeBlock64_01* a)
	{
		return 1;
	}

	internal static unsafe int ConstantOne082(NativeBlock64_01* a)
	{
		return 1;
	}

	/// <summary>
	/// Returns 1 for OpaqueRecord81. The OpaqueRecord81 to OpaqueRecord87 pairs follow the same
	/// pattern as the NativeBlock64 pairs.
	/// </summary>
	internal static unsafe int ConstantOne083(OpaqueRecord81* a)
	{
		return 1;
	}

	internal static unsafe int ConstantOne084(OpaqueRecord81* a)
	{
		return 1;
	}

	internal static unsafe int ConstantOne085(OpaqueRecord82* a)
	{
		return 1;
	}

	internal static unsafe int ConstantOne086(OpaqueRecord82* a)
	{
		return 1;
	}

	internal static unsafe int ConstantOne087(OpaqueRecord83* a)
	{
		return 1;
	}

	internal static unsafe int ConstantOne088(OpaqueRecord83* a)
	{
		return 1;
	}

	internal static unsafe int ConstantOne089(OpaqueRecord84* a)
	{
		return 1;
	}

	internal static unsafe int ConstantOne090(OpaqueRecord84* a)
	{
		return 1;
	}

	internal static unsafe int ConstantOne091(OpaqueRecord85* a)
	{
		return 1;
	}

	internal static unsafe int ConstantOne092(OpaqueRecord85* a)
	{
		return 1;
	}

	internal static unsafe int ConstantOne093(OpaqueRecord86* a)
	{
		return 1;
	}

	internal static unsafe int ConstantOne094(OpaqueRecord86* a)
	{
		return 1;
	}

	internal static unsafe int ConstantOne095(OpaqueRecord87* a)
	{
		return 1;
	}

	internal static unsafe int ConstantOne096(OpaqueRecord87* a)
	{
		return 1;
	}

	/// <summary>
	/// Constant 1 for NativeBlock64_43. The pointer is accepted but never inspected.
	/// </summary>
	internal static unsafe int ConstantOne097(NativeBlock64_43* a)
	{
		return 1;
	}

	internal static unsafe int ConstantOne098(NativeBlock64_43* a)
	{
		return 1;
	}

	internal static unsafe int ConstantOne099(NativeBlock64_40* a)
	{
		return 1;
	}

	internal static unsafe int ConstantOne100(NativeBlock64_40* a)
	{
		return 1;
	}

	internal static unsafe int ConstantOne101(NativeBlock64_41* a)
	{
		return 1;
	}

	internal static unsafe int ConstantOne102(NativeBlock64_41* a)
	{
		return 1;
	}

	internal static unsafe int ConstantOne103(NativeBlock64_39* a)
	{
		return 1;
	}

	internal static unsafe int ConstantOne104(NativeBlock64_39* a)
	{
		return 1;
	}

	internal static unsafe int ConstantOne105(NativeBlock64_42* a)
	{
		return 1;
	}

	internal static unsafe int ConstantOne106(NativeBlock64_42* a)
	{
		return 1;
	}

	internal static unsafe int ConstantOne107(NativeBlock64_37* a)
	{
		return 1;
	}

	internal static unsafe int ConstantOne108(NativeBlock64_37* a)
	{
		return 1;
	}

	internal static unsafe int ConstantOne109(NativeBlock64_38* a)
	{
		return 1;
	}

	internal static unsafe int ConstantOne110(NativeBlock64_38* a)
	{
		return 1;
	}

	internal static unsafe int ConstantOne111(NativeBlock64_36* a)
	{
		return 1;
	}

	internal static unsafe int ConstantOne112(NativeBlock64_36* a)
	{
		return 1;
	}

	internal static unsafe int ConstantOne113(NativeBlock64_33* a)
	{
		return 1;
	}

	internal static unsafe int ConstantOne114(NativeBlock64_33* a)
	{
		return 1;
	}

	internal static unsafe int ConstantOne115(NativeBlock64_34* a)
	{
		return 1;
	}

	internal static unsafe int ConstantOne116(NativeBlock64_34* a)
	{
		return 1;
	}

	internal static unsafe int ConstantOne117(NativeBlock64_31* a)
	{
		return 1;
	}

	internal static unsafe int ConstantOne118(NativeBlock64_31* a)
	{
		return 1;
	}

	internal static unsafe int ConstantOne119(NativeBlock64_35* a)
	{
		return 1;
	}

	internal static unsafe int ConstantOne120(NativeBlock64_35* a)
	{
		return 1;
	}

	internal static unsafe int ConstantOne121(NativeBlock64_32* a)
	{
		return 1;
	}

	internal static unsafe int ConstantOne122(NativeBlock64_32* a)
	{
		return 1;
	}

	internal static unsafe int ConstantOne123(NativeBlock64_29* a)
	{
		return 1;
	}

	internal static unsafe int ConstantOne124(NativeBlock64_29* a)
	{
		return 1;
	}

	internal static unsafe int ConstantOne125(NativeBlock64_30* a)
	{
		return 1;
	}

	internal static unsafe int ConstantOne126(NativeBlock64_30* a)
	{
		return 1;
	}

	/// <summary>
	/// Constant 1 for NativeBlock64_59.
	/// </summary>
	internal static unsafe int ConstantOne127(NativeBlock64_59* a)
	{
		return 1;
	}

	internal static unsafe int ConstantOne128(NativeBlock64_59* a)
	{
		return 1;
	}

	internal static unsafe int ConstantOne129(NativeBlock64_60* a)
	{
		return 1;
	}

	internal static unsafe int ConstantOne130(NativeBlock64_60* a)
	{
		return 1;
	}

	internal static unsafe int ConstantOne131(NativeBlock64_50* a)
	{
		return 1;
	}

	internal static unsafe int ConstantOne132(NativeBlock64_50* a)
	{
		return 1;
	}

	/// <summary>
	/// Last pair returning 1, for NativeBlock64_49.
	/// </summary>
	internal static unsafe int ConstantOne133(NativeBlock64_49* a)
	{
		return 1;
	}

	internal static unsafe int ConstantOne134(NativeBlock64_49* a)
	{
		return 1;
	}

	/// <summary>
	/// Returns 4 without touching a. ConstantFour001 to ConstantFour008 do the same, in pairs over
	/// NativeBlock64_64 through NativeBlock64_67.
	/// </summary>
	internal static unsafe int ConstantFour001(NativeBlock64_64* a)
	{
		return 4;
	}

	internal static unsafe int ConstantFour002(NativeBlock64_64* a)
	{
		return 4;
	}

	internal static unsafe int ConstantFour003(NativeBlock64_65* a)
	{
		return 4;
	}

	internal static unsafe int ConstantFour004(NativeBlock64_65* a)
	{
		return 4;
	}

	internal static unsafe int ConstantFour005(NativeBlock64_66* a)
	{
		return 4;
	}

	internal static unsafe int ConstantFour006(NativeBlock64_66* a)
	{
		return 4;
	}

	internal static unsafe int ConstantFour007(NativeBlock64_67* a)
	{
		return 4;
	}

	/// <summary>
	/// Final constant helper, which returns 4 for NativeBlock64_67 whatever a points to, including
	/// null.
	/// </summary>
	internal static unsafe int ConstantFour008(NativeBlock64_67* a)
	{
		return 4;
	}
}
