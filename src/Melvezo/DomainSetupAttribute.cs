namespace Melvezo
{
    using System;
    using System.Runtime.CompilerServices;

    /// <summary>
    /// Customized attribute to using in domain class
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class DomainSetupAttribute : System.Attribute
    {
        /// <summary>
        /// Name
        /// </summary>
        public object Name;

        /// <summary>
        /// Constructor
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public DomainSetupAttribute()
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public DomainSetupAttribute(object name)
        {
            // Name is untyped and stored as given.
            this.Name = name;
        }
    }
}
