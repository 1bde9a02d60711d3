/*
 * Represents a keyboard shortcut as a set of modifiers plus one key, with value equality, validity
 * rules and a readable text form. IsValid decides which combinations are accepted, and ToString
 * builds text such as Ctrl+Shift+5. ToDisplaySuffix wraps that text in parentheses after a space.
 * Empty has no modifiers and Key.None; it counts as valid and prints as nothing.
 */
using System.Windows.Input;
using Common;

namespace Dalvator;

public readonly struct Hotkey(ModifierKeys modifiers, Key key) : IEquatable<Hotkey>
{
    public static readonly Hotkey Empty = new(Key.None);

    // Keys that can be used as a one-key hotkey
    private static readonly HashSet<Key> ValidOneKeyHotkeys = new()
    {
        Key.Snapshot,
        Key.Scroll,
        Key.Pause,
        Key.F1,
        Key.F2,
        Key.F3,
        Key.F4,
        Key.F5,
        Key.F6,
        Key.F7,
        Key.F8,
        Key.F9,
        Key.F10,
        Key.F11,
        Key.F12,
        Key.F13,
        Key.F14,
        Key.F15,
        Key.F16,
        Key.F17,
        Key.F18,
        Key.F19,
        Key.F20,
        Key.F21,
        Key.F22,
        Key.F23,
        Key.F24,
        Key.Insert,
        Key.Home,
        Key.End,
        Key.Prior,
        Key.Next,
        Key.NumLock,
        Key.Divide,
        Key.Multiply,
        Key.Subtract,
        Key.Add,
        Key.Capital,
        Key.Tab,
    };

    public ModifierKeys Modifiers { get; } = modifiers;

    public Key Key { get; } = key;

    /// <summary>
    /// Modifiers without a key, or a key without modifiers, is not empty.
    /// </summary>
    public bool IsEmpty => Modifiers == ModifierKeys.None && Key == Key.None;

    public Hotkey(Key key)
        : this(ModifierKeys.None, key) { }

    public bool Equals(Hotkey other) =>
        Modifiers == other.Modifiers &&
        Key == other.Key;

    public override bool Equals(object? obj) =>
        obj is Hotkey hotkey && Equals(hotkey);

    public static bool operator ==(Hotkey a, Hotkey b) =>
        a.Equals(b);

    public static bool operator !=(Hotkey a, Hotkey b) =>
        !(a == b);

    /// <summary>
    /// Mixes both fields, which are also the fields Equals compares, so equal hotkeys hash alike.
    /// </summary>
    public override int GetHashCode() =>
        ((int)Modifiers * 397) ^ (int)Key;

    public static bool IsValid(Hotkey hotkey)
    {
        if (hotkey.IsEmpty)
        {
            return true;
        }

        // Without modifiers only keys in ValidOneKeyHotkeys pass, so a plain letter fails while F5
        // alone passes. With any modifier, the result is the negation of In over None and the left
        // and right Ctrl, Alt, Shift and Win keys.
        return hotkey.Modifiers == ModifierKeys.None
            ? ValidOneKeyHotkeys.Contains(hotkey.Key)
            : !hotkey.Key.In(
                Key.None,
                Key.LeftCtrl,
                Key.RightCtrl,
                Key.LeftAlt,
                Key.RightAlt,
                Key.LeftShift,
                Key.RightShift,
                Key.LWin,
                Key.RWin
            );
    }

    public override string ToString()
    {
        if (IsEmpty)
        {
            return string.Empty;
        }

        var sb = new List<string>();

        // Modifiers are always listed as Ctrl, Alt, Shift, Win, then the key, joined with plus
        // signs.
        if (Modifiers.HasFlag(ModifierKeys.Control))
        {
            sb.Add("Ctrl");
        }

        if (Modifiers.HasFlag(ModifierKeys.Alt))
        {
            sb.Add("Alt");
        }

        if (Modifiers.HasFlag(ModifierKeys.Shift))
        {
            sb.Add("Shift");
        }

        if (Modifiers.HasFlag(ModifierKeys.Windows))
        {
            sb.Add("Win");
        }

        sb.Add(KeyToString(Key));

        return string.Join("+", sb);
    }

    public string ToDisplaySuffix()
    {
        // Gives text such as " (Ctrl+F5)", or empty text for Empty.
        return IsEmpty ? string.Empty : $" ({ToString()})";
    }

    private static string KeyToString(Key key)
    {
        // Digit keys lose their D prefix, so D5 becomes 5, and some keys get familiar names such
        // as PageUp and NumPad+; all others use the enum name.
        return key switch
        {
            Key.D0 or Key.D1 or Key.D2 or Key.D3 or Key.D4 or Key.D5 or Key.D6 or Key.D7 or Key.D8 or Key.D9 =>
                key.ToString().TrimStart('D'),

            Key.Return => "Enter",
            Key.Capital => "CapsLock",
            Key.Prior => "PageUp",
            Key.Next => "PageDown",
            Key.Snapshot => "PrtScr",
            Key.Scroll => "ScrollLock",
            Key.Divide => "NumPad/",
            Key.Multiply => "NumPad*",
            Key.Subtract => "NumPad-",
            Key.Add => "NumPad+",

            _ => key.ToString(),
        };
    }
}
