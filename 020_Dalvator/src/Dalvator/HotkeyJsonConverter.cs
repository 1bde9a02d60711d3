/*
 * Saves a Hotkey as a comma-separated string of virtual-key codes and reads such strings back.
 * Writing emits one code per modifier and then the key. Reading maps known modifier codes to
 * flags, treats any other code as the key, and returns Empty for anything IsValid rejects.
 */
using System.Globalization;
using System.Linq;
using System.Windows.Input;
using Newtonsoft.Json;

namespace Dalvator;

public class HotkeyJsonConverter : JsonConverter<Hotkey>
{
    /// <summary>
    /// Each array holds the codes read as that modifier; writing always uses the first entry.
    /// </summary>
    private static readonly int[] ShiftCodes = { 0x10, 0xA0, 0xA1 };
    private static readonly int[] CtrlCodes = { 0x11, 0xA2, 0xA3 };
    private static readonly int[] AltCodes = { 0x12, 0xA4, 0xA5 };
    private static readonly int[] WinCodes = { 0x5B, 0x5C };

    public override void WriteJson(JsonWriter writer, Hotkey hotkey, JsonSerializer serializer)
    {
        var intValues = new List<int>();

        if (hotkey.Modifiers.HasFlag(ModifierKeys.Control))
        {
            intValues.Add(CtrlCodes[0]);
        }

        if (hotkey.Modifiers.HasFlag(ModifierKeys.Alt))
        {
            intValues.Add(AltCodes[0]);
        }

        if (hotkey.Modifiers.HasFlag(ModifierKeys.Shift))
        {
            intValues.Add(ShiftCodes[0]);
        }

        if (hotkey.Modifiers.HasFlag(ModifierKeys.Windows))
        {
            intValues.Add(WinCodes[0]);
        }

        // Example: Ctrl+Shift+F5 writes 17,16,116, and Empty writes an empty string.
        if (hotkey.Key != Key.None)
        {
            intValues.Add(KeyInterop.VirtualKeyFromKey(hotkey.Key));
        }

        var intString = string.Join(",", intValues.Select(i => i.ToString(CultureInfo.InvariantCulture)));
        writer.WriteValue(intString);
    }

    public override Hotkey ReadJson(
        JsonReader reader,
        Type objectType,
        Hotkey existingValue,
        bool hasExistingValue,
        JsonSerializer serializer
    )
    {
        // Non-string tokens, including null, read as Empty.
        if (reader.TokenType != JsonToken.String)
        {
            return Hotkey.Empty;
        }

        var modifiers = ModifierKeys.None;
        var key = Key.None;

        // Empty entries and non-integer entries are skipped, so 17,,x,116 still reads as Ctrl+F5.
        var intValues = ((string)reader.Value!).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
        foreach (var intValue in intValues)
        {
            if (!int.TryParse(intValue.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out var code))
            {
                continue;
            }

            if (ShiftCodes.Contains(code))
            {
                modifiers |= ModifierKeys.Shift;
            }
            else if (CtrlCodes.Contains(code))
            {
                modifiers |= ModifierKeys.Control;
            }
            else if (AltCodes.Contains(code))
            {
                modifiers |= ModifierKeys.Alt;
            }
            else if (WinCodes.Contains(code))
            {
                modifiers |= ModifierKeys.Windows;
            }
            else
            {
                // Each non-modifier code overwrites the key, so when there are several, the last
                // one wins.
                key = KeyInterop.KeyFromVirtualKey(code);
            }
        }

        var hotkey = new Hotkey(modifiers, key);
        // Combinations that IsValid rejects, such as a lone letter, become Empty. An empty string
        // yields no modifiers and Key.None, which is valid.
        return !Hotkey.IsValid(hotkey) ? Hotkey.Empty : hotkey;
    }
}
