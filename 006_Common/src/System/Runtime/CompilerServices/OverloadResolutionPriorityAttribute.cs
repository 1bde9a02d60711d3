namespace System.Runtime.CompilerServices
{
    /// <summary>
    /// Compiler-recognized by name and namespace, so callers can pick the ref/out wrappers over raw
    /// pointer overloads; declared here because the targeted framework lacks it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method | AttributeTargets.Property, AllowMultiple = false, Inherited = false)]
    internal sealed class OverloadResolutionPriorityAttribute : Attribute
    {
        /// <summary>Initializes the <see cref="OverloadResolutionPriorityAttribute" /> class.</summary>
        /// <param name="priority">
        /// Specifies the priority of the attributed member. Higher numbers are prioritized, lower numbers are deprioritized. The default priority is 0.
        /// </param>
        public OverloadResolutionPriorityAttribute(int priority)
        {
            // Higher wins among applicable overloads; zero is the default.
            Priority = priority;
        }

        /// <summary>
        /// Gets the priority of the attributed member. Higher numbers are prioritized, lower numbers are deprioritized. The default priority is 0.
        /// </summary>
        public int Priority { get; }
    }
}
