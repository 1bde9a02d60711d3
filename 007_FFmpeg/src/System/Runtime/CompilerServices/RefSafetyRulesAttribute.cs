namespace System.Runtime.CompilerServices
{
    // This attribute is used to mark the version of C# used to compile the source code.

    [AttributeUsage(AttributeTargets.Module, AllowMultiple = false, Inherited = false)]
    internal sealed class RefSafetyRulesAttribute : Attribute
    {
        /// <summary>
        /// The C# language version whose ref safety rules the module was compiled under.
        /// </summary>
        public readonly int Version;

        public RefSafetyRulesAttribute(int version)
        {
            Version = version;
        }
    }
}
