/*
 * Packs a handler's settings into one 32-bit flag word: priority in the low 16 bits, dispatch kind
 * in bits 25–26, a debug bit at 27, chore scheme in bits 28–30 and a once bit at 31. Each property
 * reads or writes its field by masking and shifting Flags through the private bit helpers. From
 * builds a descriptor field by field from a zero word. Equality and hashing use the whole word,
 * while TraitEquals ignores the once and debug bits.
 */
using System;

using System.Runtime.CompilerServices;

namespace Melvezo
{
    public struct HandlerDesc
    {
        /// <summary>
        /// Default priority, MultipleManaged scheme, Dispatch kind and not once; Debug stays off
        /// because From never sets it.
        /// </summary>
        public static HandlerDesc Default = HandlerDesc.From(
            HandlerPriority.Default,
            ChoreScheme.MultipleManaged,
            DispatchKind.Dispatch,
            false
        );

        [Flags]
        public enum Flag : uint
        {
            Once = 0x80000000,
            /// <summary>
            /// Three bits at 28–30, so a scheme value must fit 0–7.
            /// </summary>
            ChoreSchemeMask = 0x70000000,
            Debug = 0x08000000,
            /// <summary>
            /// Two bits at 25–26, room for kind values 0–3.
            /// </summary>
            DispatchKindMask = 0x06000000,
            /// <summary>
            /// Sixteen bits; bits 16–24 belong to no field.
            /// </summary>
            PriorityMask = 0x0000ffff,
        }

        public Flag Flags;

        /** Priority */
        public int Priority
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.GetInt(Flag.PriorityMask, 0);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // Priority is clamped with 0 and HandlerPriority.Last as bounds before storing,
                // and SetInt then keeps only the low 16 bits.
                value = Number.Clamp(
                    0,
                    value,
                    (int)HandlerPriority.Last
                );
                this.SetInt(Flag.PriorityMask, value, 0);
            }
        }

        public ChoreScheme Scheme
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Shifting by 28 turns the masked bits into a plain value, e.g. Flags 0x20000000
                // gives scheme 2.
                return (ChoreScheme)GetInt(Flag.ChoreSchemeMask, 28);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.SetInt(Flag.ChoreSchemeMask, (int)value, 28);
            }
        }

        public DispatchKind Kind
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // E.g. Flags 0x04000000 masks to itself and shifts down by 25 to kind 2.
                return (DispatchKind)GetInt(Flag.DispatchKindMask, 25);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.SetInt(Flag.DispatchKindMask, (int)value, 25);
            }
        }

        public bool Once
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.GetFlag(Flag.Once);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.SetFlag(Flag.Once, value);
            }
        }

        /** Debug */
        public bool Debug
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.GetFlag(Flag.Debug);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.SetFlag(Flag.Debug, value);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static HandlerDesc From(
            HandlerPriority priority,
            ChoreScheme scheme = ChoreScheme.MultipleManaged,
            DispatchKind kind = DispatchKind.Dispatch,
            bool once = false
        )
        {
            // A new struct has all flags zero, so each setter below fills only its own field.
            var res = new HandlerDesc();
            res.Priority = (int)priority;
            res.Scheme = scheme;
            res.Kind = kind;
            res.Once = once;
            return res;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static HandlerDesc From(
            int priority,
            ChoreScheme scheme = ChoreScheme.MultipleManaged,
            DispatchKind kind = DispatchKind.Dispatch,
            bool once = false
        )
        {
            var res = new HandlerDesc();
            // The int overload still goes through the Priority setter, so out-of-range values are
            // clamped.
            res.Priority = priority;
            res.Scheme = scheme;
            res.Kind = kind;
            res.Once = once;
            return res;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool TraitEquals(HandlerDesc rhs)
        {
            // XOR leaves the differing bits and the mask drops Once and Debug; two descriptors
            // that differ only in Once give 0x80000000, which masks to 0, so they count as equal.
            return 0
                == (((uint)this.Flags ^ (uint)rhs.Flags)
                  & ~(uint)(Flag.Once | Flag.Debug));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string ToString()
        {
            return this.Flags.ToString();
        }

        #region "Operator"
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override Boolean Equals(System.Object rhs)
        {
            if (rhs == null)
                return false;
            // Null or any other boxed type is never equal.
            if (rhs.GetType() != typeof(HandlerDesc))
                return false;
            return this == (HandlerDesc)rhs;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Boolean Equals(HandlerDesc rhs)
        {
            // Unlike TraitEquals, this compares every bit, Once and Debug included.
            return this.Flags == rhs.Flags;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int GetHashCode()
        {
            // The raw word is the hash, matching the whole-word equality above.
            return (int)this.Flags;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Boolean operator ==(HandlerDesc lhs, HandlerDesc rhs)
        {
            return lhs.Flags == rhs.Flags;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Boolean operator !=(HandlerDesc lhs, HandlerDesc rhs)
        {
            return lhs.Flags != rhs.Flags;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static explicit operator uint(HandlerDesc lhs)
        {
            return (uint)lhs.Flags;
        }
        #endregion

        #region "Bit"
        /**
         * Flags
         */
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Boolean GetFlag(Flag flag)
        {
            // True when any bit of the given flag is set.
            return 0 != (Flags & flag);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetFlag(Flag flag, Boolean on)
        {
            this.Flags = on ? this.Flags | flag : this.Flags & ~flag;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private int GetInt(Flag flag, int shift)
        {
            // The int cast makes bit 31 negative, but no mask used with a shift here includes bit
            // 31, so results stay non-negative.
            return ((int)this.Flags & (int)flag) >> shift;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetInt(Flag flag, int value, int shift)
        {
            // The old field is cleared first, and the shifted value is masked so extra bits cannot
            // spill into neighbouring fields; e.g. scheme 9 is stored as 1.
            this.Flags = (this.Flags & ~flag) | ((Flag)((value << shift) & (int)flag));
        }
        #endregion
    }
}
