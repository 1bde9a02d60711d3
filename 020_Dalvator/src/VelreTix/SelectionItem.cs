/*
 * Immutable pairing of an identifier of any type with a display name and an accessibility flag.
 */
using System.Windows;
using System.Windows.Controls;

namespace VelreTix;

public sealed class SelectionItem<T>
{
    public SelectionItem(T id, string name, bool isAccessible)
    {
        Id = id;
        Name = name;
        IsAccessible = isAccessible;
    }

    public T Id { get; }
    public string Name { get; }
    public bool IsAccessible { get; }
}
