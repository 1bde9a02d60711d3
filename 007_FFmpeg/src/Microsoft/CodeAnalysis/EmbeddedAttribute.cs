namespace Microsoft.CodeAnalysis
{
    // This attribute is used to mark sources as embedded.

    internal sealed class EmbeddedAttribute : System.Attribute { }
}
