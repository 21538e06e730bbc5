/*
 * Implements an xorshift128 generator over four 32-bit words. The state starts from fixed
 * defaults, and each seeding constructor replaces only the first word with a value taken from
 * bytes, an int or hash codes. Every constructor then discards 40 outputs, and the seeded
 * constructors throw when that first word is zero. NextUInt32 advances the state, NextInt32
 * reduces an output into a range, and NextUInt64 joins two outputs.
 */
using System;

namespace PandA.Utils
{
    public sealed class XorShift128
    {
        private const uint zero = 0;

        /// <summary>
        /// Holds only a temporary value within one step.
        /// </summary>
        private uint t = 0;
        private uint x = 21101999;
        private uint y = 554703257;
        private uint z = 1415926535;
        private uint w = 563395475;

        public XorShift128()
        {
            SkipOver();
        }

        /// <summary>
        /// Only the first four bytes are read; y, z and w keep their defaults.
        /// </summary>
        public XorShift128(byte[] seed)
        {
            if (seed.Length < 4)
                throw new ArgumentException();

            x = BitConverter.ToUInt32(seed, 0);
            if (!SkipOver()) throw new Exception("The seed value must not be equal to zero.");
        }

        public XorShift128(int seed)
        {
            byte[] b = BitConverter.GetBytes(seed);
            x = BitConverter.ToUInt32(b, 0);
            if (!SkipOver()) throw new Exception("The seed value must not be equal to zero.");
        }

        public XorShift128(object o)
        {
            byte[] b = BitConverter.GetBytes(o.GetHashCode());
            x = BitConverter.ToUInt32(b, 0);
            if (!SkipOver()) throw new Exception("The seed value must not be equal to zero.");
        }

        public XorShift128(params object[] o)
        {
            // Hash codes are combined with XOR, so equal hashes cancel in pairs, e.g. (a, a) gives
            // 0 and the constructor throws.
            var hash = o[0].GetHashCode();
            for (int i = 1; i < o.Length; ++i)
                hash ^= o[i].GetHashCode();
            byte[] b = BitConverter.GetBytes(hash);
            x = BitConverter.ToUInt32(b, 0);
            if (!SkipOver()) throw new Exception("The seed value must not be equal to zero.");
        }

        private Boolean SkipOver()
        {
            // (x | 0) equals x, so this only checks that x is nonzero.
            if ((x | zero) != zero)
            {
                // NextInt32(0, 1) always returns 0, since any value % 1 is 0, but each call still
                // advances the state once.
                for (var i = 0; i < 40; ++i)
                    NextInt32(0, 1); // 好きな数値を与える。
                return true;
            }
            return false;
        }

        public UInt32 NextUInt32()
        {
            // One xorshift128 step with shifts of 11, 8 and 19: the words rotate and only w
            // receives the new value.
            t = (x ^ (x << 11));
            x = y;
            y = z;
            z = w;
            w = (w ^ (w >> 19) ^ (t ^ (t >> 8)));

            return w;
        }

        public Int32 NextInt32(Int32 minValue, Int32 maxValue)
        {
            if (minValue > maxValue)
                throw new ArgumentOutOfRangeException($"{minValue} is greater than {maxValue}.");
            // Results fall in [min, max) except when the bounds are equal; the Int64 cast keeps
            // max - min from overflowing, e.g. int.MinValue to int.MaxValue gives a span of
            // 2^32-1.
            if (minValue == maxValue)
                return minValue;
            else
                return (Int32)(NextUInt32() % (UInt32)((Int64)maxValue - minValue) + minValue);
        }

        /// <summary>
        /// Writes two NextUInt32 outputs into bytes in platform order; on little-endian hardware
        /// the first output becomes the low 32 bits.
        /// </summary>
        public UInt64 NextUInt64()
        {
            var bytes = new byte[8];
            for (var i = 0; i < bytes.Length / 4; ++i)
            {
                var b = BitConverter.GetBytes(NextUInt32());
                b.CopyTo(bytes, 4 * i);
            }
            return BitConverter.ToUInt64(bytes, 0);
        }
    }
}
