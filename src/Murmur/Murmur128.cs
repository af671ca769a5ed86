/*
 * Abstract HashAlgorithm base that keeps the seed given at construction and reports a fixed hash
 * size, leaving hashing to subclasses.
 */
using System;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;

namespace Murmur {
    public abstract class Murmur128 : HashAlgorithm {
        private readonly uint _Seed;

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        protected Murmur128(uint seed) {
            _Seed = seed;
        }

        public uint Seed {
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            get { return _Seed; }
        }

        /// <summary>
        /// HashAlgorithm measures HashSize in bits, so 128 means a 16-byte hash.
        /// </summary>
        public override Int32 HashSize {
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            get { return 128; }
        }
    }
}
