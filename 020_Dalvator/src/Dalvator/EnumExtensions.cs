using System.ComponentModel;
using System.Reflection;

namespace Dalvator;

public static class EnumExtensions
{
    /// <summary>
    /// The member's [Description] text, or its name when it has none.
    /// </summary>
    public static string GetDescription(this Enum value) =>
        value.GetType().GetField(value.ToString())?.GetCustomAttribute<DescriptionAttribute>()?.Description ?? value.ToString();

    /// <summary>
    /// True when every set bit belongs to a member of the [Flags] enum.
    /// </summary>
    public static bool AreFlagsDefined<T>(this T value) where T : struct, Enum
    {
        ulong all = 0;
        foreach (var member in Enum.GetValues<T>())
            all |= Convert.ToUInt64(member);
        return (Convert.ToUInt64(value) & ~all) == 0;
    }
}
