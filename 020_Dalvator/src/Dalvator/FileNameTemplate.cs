/*
 * Turns a user template into file names. The constructor validates the text and records whether it
 * has a counter token. FormatSeriesKey substitutes timestamp parts and a cleaned window title, and
 * ApplyCounter then replaces the {n} to {nnnnnnnnn} counter tokens and sanitizes the whole base
 * name. Format chains the two steps; both are public, so the text without a counter can be
 * obtained on its own. One set of the platform's invalid file-name characters, filled once by the
 * static constructor, is used both to reject templates and to clean window titles.
 */
using System.Globalization;
using System.Text;
using Common;

namespace Dalvator;

/// <summary>
/// File name template for generating file names with date/time and window title parts.
/// </summary>
public sealed class FileNameTemplate
{
    /// <summary>
    /// Filled by the static constructor from Path.GetInvalidFileNameChars and shared by Validate
    /// and SanitizeFileNamePart.
    /// </summary>
    private static readonly HashSet<char> InvalidFileNameChars;

    public string Text { get; }
    /// <summary>
    /// True when the template contains a counter token of 1 to 9 n's; set once at construction.
    /// </summary>
    public bool HasCounter { get; }

    public FileNameTemplate(string template)
    {
        if (template == null)
        {
            throw new ArgumentNullException(nameof(template));
        }

        // Validation runs before any property is set, so a rejected template throws
        // FileNameTemplateEmptyException or FileNameTemplateInvalidCharacterException and no
        // instance is created.
        Validate(template);

        Text = template;
        HasCounter = ContainsCounter(template);
    }

    public string Format(FileNameTemplateArgs args, int counter = 0)
    {
        var seriesKey = FormatSeriesKey(args);

        return ApplyCounter(seriesKey, counter);
    }

    /// <summary>
    /// Counter tokens are left in place here and only {w} is cleaned; trimming and the
    /// reserved-name guard happen only in ApplyCounter.
    /// </summary>
    public string FormatSeriesKey(FileNameTemplateArgs args)
    {
        if (args == null)
        {
            throw new ArgumentNullException(nameof(args));
        }

        var timestamp = args.Timestamp;

        // {hh} uses the 24-hour HH format, so 15:04:09 gives 15, 04 and 09 for {hh}, {mm} and
        // {ss}. The title has its braces replaced, so it cannot introduce a token such as {nnn}
        // that ApplyCounter would later replace.
        var formatted = Text
            .Replace("{YYYY}", timestamp.ToString("yyyy", CultureInfo.InvariantCulture))
            .Replace("{MM}", timestamp.ToString("MM", CultureInfo.InvariantCulture))
            .Replace("{DD}", timestamp.ToString("dd", CultureInfo.InvariantCulture))
            .Replace("{hh}", timestamp.ToString("HH", CultureInfo.InvariantCulture))
            .Replace("{mm}", timestamp.ToString("mm", CultureInfo.InvariantCulture))
            .Replace("{ss}", timestamp.ToString("ss", CultureInfo.InvariantCulture))
            .Replace("{w}", SanitizeFileNamePart(args.WindowTitle));

        return formatted;
    }

    public string ApplyCounter(string seriesKey, int counter)
    {
        if (seriesKey == null)
        {
            throw new ArgumentNullException(nameof(seriesKey));
        }

        var result = seriesKey;

        // Counter patterns: {n}, {nn}, {nnn}, ..., {nnnnnnnnn}
        for (var length = 1; length <= 9; length++)
        {
            var pattern = "{" + new string('n', length) + "}";
            // Each width pads the counter with zeros to that width: counter 7 gives 7, 07 and 007
            // for {n}, {nn} and {nnn}. Wider numbers are not truncated, so 1234 in {nn} stays
            // 1234. Tokens of different lengths never overlap, so the order of the passes does not
            // matter.
            var replacement = counter
                .ToString(new string('0', length), CultureInfo.InvariantCulture);

            result = result.Replace(pattern, replacement);
        }

        // Sanitize after counter substitution - counter digits are safe
        return SanitizeBaseName(result);
    }

    /// <summary>
    /// A template that already has a counter is returned as is. Otherwise a new one gets a
    /// three-digit counter, joined with an underscore unless the text already ends with one: shot
    /// and shot_ both become shot_{nnn}.
    /// </summary>
    public FileNameTemplate WithImplicitCounterSuffix()
    {
        if (HasCounter)
        {
            return this;
        }

        var suffix = Text.EndsWith("_", StringComparison.Ordinal) ? string.Empty : "_";

        return new FileNameTemplate(Text + suffix + "{nnn}");
    }

    public override string ToString() =>
        Text;

    private static void Validate(string template)
    {
        if (string.IsNullOrWhiteSpace(template))
        {
            throw new FileNameTemplateEmptyException();
        }

        foreach (var ch in template)
        {
            if (InvalidFileNameChars.Contains(ch))
            {
                throw new FileNameTemplateInvalidCharacterException(ch);
            }
        }
    }

    private static string SanitizeBaseName(string baseName)
    {
        if (baseName == null)
        {
            return "_";
        }

        // Trailing spaces and dots are removed. A result left empty becomes a single underscore,
        // and a reserved device name gets a leading underscore, so com3 becomes _com3.
        baseName = baseName.TrimEnd(' ', '.');

        if (baseName.Length == 0)
        {
            return "_";
        }

        if (IsReservedDeviceName(baseName))
        {
            baseName = "_" + baseName;
        }

        return baseName;
    }

    private static bool IsReservedDeviceName(string baseName)
    {
        // The name is checked on its trimmed part before the first dot, in upper case, so com3.mp4
        // is checked as COM3.
        baseName = baseName.TrimEnd(' ', '.');
        var dotIndex = baseName.IndexOf('.');
        if (dotIndex >= 0)
        {
            baseName = baseName[..dotIndex];
        }

        baseName = baseName.ToUpperInvariant();

        if (baseName.In(
            "CON",
            "PRN",
            "AUX",
            "NUL",
            "CONIN$",
            "CONOUT$"
        ))
        {
            return true;
        }

        // COM and LPT names are reserved only with a single digit from 1 to 9: COM3 matches, while
        // COM0 and COM10 do not.
        if (baseName.Length == 4)
        {
            if (baseName.StartsWith("COM", StringComparison.Ordinal) || baseName.StartsWith("LPT", StringComparison.Ordinal))
            {
                var digit = baseName[3];
                if (digit >= '1' && digit <= '9')
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Uses the same nine token patterns as ApplyCounter, so HasCounter agrees with what
    /// ApplyCounter would replace.
    /// </summary>
    private static bool ContainsCounter(string template)
    {
        for (var length = 1; length <= 9; length++)
        {
            var pattern = "{" + new string('n', length) + "}";
            if (template.IndexOf(pattern, StringComparison.Ordinal) >= 0)
            {
                return true;
            }
        }

        return false;
    }

    private static string SanitizeFileNamePart(string input)
    {
        if (string.IsNullOrEmpty(input))
        {
            return string.Empty;
        }

        var sb = new StringBuilder(input.Length);

        // Runs of invalid characters collapse into one hyphen, because this flag stays true until
        // a valid character is appended.
        var isLastCharSeparator = false;

        foreach (var ch in input)
        {
            var isInvalid =
                char.IsControl(ch) ||
                char.IsWhiteSpace(ch) ||
                ch == '{' ||
                ch == '}' ||
                InvalidFileNameChars.Contains(ch);

            if (isInvalid)
            {
                if (!isLastCharSeparator)
                {
                    sb.Append('-');
                    isLastCharSeparator = true;
                }
            }
            else
            {
                isLastCharSeparator = false;

                sb.Append(ch);
            }
        }

        // Leading and trailing hyphens and trailing dots are then dropped. For example, a, two
        // spaces, b and a tab gives a-b- and then a-b. A title made only of invalid characters
        // yields an empty string.
        return sb.ToString().Trim('-').TrimEnd('.');
    }

    static FileNameTemplate()
    {
        var chars = new HashSet<char>();
        foreach (var ch in Path.GetInvalidFileNameChars())
        {
            chars.Add(ch);
        }

        InvalidFileNameChars = chars;
    }
}

/// <summary>
/// Thrown when file name template is empty.
/// </summary>
public class FileNameTemplateEmptyException : Exception
{
    public FileNameTemplateEmptyException()
        : base("File name template is empty.") { }
}

/// <summary>
/// Thrown when file name template contains invalid character.
/// </summary>
public class FileNameTemplateInvalidCharacterException : Exception
{
    /// <summary>
    /// The first character of the template that Validate found in the invalid set.
    /// </summary>
    public char InvalidCharacter { get; }

    public FileNameTemplateInvalidCharacterException(char invalidCharacter)
        : base($"Invalid character in file name template: '{invalidCharacter}'.")
    {
        InvalidCharacter = invalidCharacter;
    }
}

public sealed class FileNameTemplateArgs
{
    public DateTime Timestamp { get; }
    public string WindowTitle { get; }

    public FileNameTemplateArgs(
        DateTime timestamp,
        string windowTitle)
    {
        Timestamp = timestamp;
        // A null title is stored as empty, so {w} is then replaced by nothing.
        WindowTitle = windowTitle ?? string.Empty;
    }
}
