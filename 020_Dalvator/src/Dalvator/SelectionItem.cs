/*
 * An immutable entry that pairs an identifier of any type with a display name and an accessibility
 * flag, which is true unless given.
 */
namespace Dalvator
{
    public sealed class SelectionItem<T>
    {
        public T Id { get; }

        public string Name { get; }

        public bool IsAccessible { get; }

        public SelectionItem(T id, string name, bool isAccessible = true)
        {
            Id = id;
            Name = name;
            IsAccessible = isAccessible;
        }
    }
}
