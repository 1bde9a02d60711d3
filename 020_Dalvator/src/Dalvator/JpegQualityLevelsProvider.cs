/*
 * Lists the offered JPEG quality levels, labels each by its number, and allows levels above 80
 * only when the injected license provider reports Pro.
 */
using System;
using System.Collections.Generic;

namespace Dalvator;

public class JpegQualityLevelsProvider(ILicenseStatusProvider licenseStatusProvider)
{
    public const int Default = 80;

    public static IReadOnlyList<int> SupportedLevels => [50, 60, 70, Default, 90, 95, 100];

    public string GetDisplayName(int level)
    {
        if (level < 0 || level > 100)
            throw new ArgumentOutOfRangeException(nameof(level));
        
        return level.ToString();
    }

    public bool IsAccessible(int level)
    {
        if (level < 0 || level > 100)
            throw new ArgumentOutOfRangeException(nameof(level));
        
        // Example: 90 needs IsPro, while 80 or 50 is always allowed.
        return licenseStatusProvider.IsPro || level <= Default;
    }
}
