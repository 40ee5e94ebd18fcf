/*
 * Checks Module1's texture-target choice, block-count rounding, pointer min and max, and its
 * allocators; the class is unsafe because the tests take addresses of locals and write through
 * returned pointers.
 */
using System;
using Xunit;

namespace Tests
{
    public unsafe class Module1Tests
    {
        [Fact]
        public void GlTextureTargetPicksEachKind()
        {
            Assert.Equal(34067u, Module1.GlTextureTarget(8, 1, -6, true));     // cube map wins over the rest
            Assert.Equal(3552u, Module1.GlTextureTarget(8, 1, 1, true));       // 1D ignores is_array
            Assert.Equal(3553u, Module1.GlTextureTarget(8, 8, 1, false));      // 2D
            Assert.Equal(35864u, Module1.GlTextureTarget(8, 8, 1, true));      // 1D array
            Assert.Equal(32879u, Module1.GlTextureTarget(8, 8, 4, false));     // 3D
            Assert.Equal(35866u, Module1.GlTextureTarget2(8, 8, 4, true));     // 2D array
        }

        [Fact]
        public void BlockCountsRoundUpToWholeBlocksOfFour()
        {
            // The expected values equal (h + 3) / 4 with division truncating toward zero: 5 gives
            // 8 / 4 = 2, -6 gives -3 / 4 = 0 and -7 gives -4 / 4 = -1.
            Assert.Equal(new[] { 0, 1, 1, 2, 0, -1 }, Array.ConvertAll(new[] { 0, 1, 4, 5, -6, -7 }, Module1.BlockRowsFromHeight));
            Assert.Equal(3, Module1.CeilDiv4Int02(10));
        }

        [Fact]
        public void MinMaxReturnLeftOnTieAndNaN()
        {
            ulong a = 5, b = 5, c = 9;
            // On a tie both Max and Min return the left pointer.
            Assert.True(Module1.MaxUlongPointer(&a, &b) == &a && Module1.MinUlongPointer(&a, &b) == &a);
            Assert.True(Module1.MaxUlongPointer(&a, &c) == &c && Module1.MinUlongPointer(&c, &a) == &a);
            int i = 3, j = 3;
            Assert.True(Module1.MaxIntPointer(&i, &j) == &i && Module1.MinIntPointer(&i, &j) == &i);
            float n = float.NaN, f = 1f, g = 1f;
            // Any comparison with NaN is false, so Min keeps the left pointer whenever NaN is one
            // of the two.
            Assert.True(Module1.MinFloatPointer(&n, &f) == &n && Module1.MinFloatPointer(&f, &n) == &f && Module1.MinFloatPointer(&f, &g) == &f);
        }

        [Fact]
        public void AllocationsRefuseOverTheLimitAndServeBelowIt()
        {
            Assert.ThrowsAny<Exception>(() => { Module1.AllocateOverlays(null, 31586890537173890uL); });
            Assert.ThrowsAny<Exception>(() => Module1.LayerBytesCount(461168601842738791uL));
            Assert.True(Module1.AllocateRawBytes(0) == null);
            // The write that follows hits the last byte, 8 × 584 − 1, so the whole block must be
            // writable.
            var overlays = Module1.AllocateOverlays(null, 8);            // 4672 bytes: the large path
            *((byte*)overlays + 8 * 584 - 1) = 7;
            Assert.True(Module1.DeleteOverlay(overlays, 1) == overlays);
            var destinations = Module1.AllocateDestinations(null, 1);    // 24 bytes: the small path
            Assert.True(destinations != null && Module1.DeleteDestination(destinations, 1) == destinations);
        }
    }
}
