/*
 * Int-valued tokens with value equality, plus a bag that recycles token objects instead of
 * allocating new ones. TokenFilterBag hands out tokens numbered from its seed or from an explicit
 * value, and Despawn returns them for reuse.
 */
using System.Collections.Generic;

namespace Melvezo
{
    /// <summary>
    /// Equality, hashing and both operators compare Value only, so distinct instances with the same
    /// Value are equal and hash alike.
    /// </summary>
    public class TokenFilter
    {
        public int Value;

        public TokenFilter(int value)
        {
            this.Value = value;
        }

        public override string ToString()
        {
            return this.Value.ToString(); 
        }

        public override bool Equals(object rhs)
        {
            TokenFilter tf = rhs as TokenFilter;

            if (tf == (TokenFilter)null)
                return false;

            return this.Value == tf.Value;
        }

        public bool Equals(TokenFilter rhs)
        {
            if (rhs == (TokenFilter)null)
                return false;

            return this.Value == rhs.Value;
        }

        // https://msdn.microsoft.com/en-us/library/bsc2ak47(v=vs.71).aspx
        public override int GetHashCode()
        {
            return this.Value;
        }

        /// <summary>
        /// Casts to object so the null checks do not recurse into this operator: null == null is
        /// true, and null against a token is false.
        /// </summary>
        public static bool operator ==(TokenFilter lhs, TokenFilter rhs)
        {
            if ((object)rhs == null)
                return (object)lhs == null;

            if ((object)lhs == null)
                return false;

            return lhs.Value == rhs.Value;
        }

        public static bool operator !=(TokenFilter lhs, TokenFilter rhs)
        {
            if ((object)rhs == null)
                return (object)lhs != null;

            if ((object)lhs == null)
                return true;

            return lhs.Value != rhs.Value;
        }

        public static explicit operator int(TokenFilter lhs)
        {
            return lhs.Value;
        }
    }

    /// <summary>
    /// Pooled tokens are mutable: after Despawn, the same instance can come back from a later spawn
    /// with a new Value, so a caller should stop using a token once it is despawned.
    /// </summary>
    public class TokenFilterBag
    {
        int seed = 0;
        List<TokenFilter> tokens = new List<TokenFilter>();

        public void SetSeed(int seed_)
        {
            this.seed = seed_;
        }

        public TokenFilter SpawnNew()
        {
            // Pre-increments seed, so with seed 0 the first token gets 1, then 2; SpawnExplicit
            // itself never changes seed.
            return this.SpawnExplicit(++seed);
        }

        public TokenFilter SpawnExplicit(int value)
        {
            TokenFilter tf;

            // Reuses a despawned instance whenever the pool has one, overwriting its Value; only
            // an empty pool allocates.
            if (tokens.Count > 0)
            {
                tf = tokens.RemoveLast();
                tf.Value = value;
            }
            else
            {
                tf = new TokenFilter(value);
            }

            return tf;
        }

        public void Despawn(TokenFilter t)
        {
            tokens.Add(t);
        }
    }
}
