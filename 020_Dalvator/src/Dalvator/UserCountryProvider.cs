/*
 * Finds the user's country code. GetCountryCode tries the Windows geo name first, falls back to
 * the current RegionInfo when that yields nothing, and then upper-cases the result.
 */
using System.Globalization;
using Windows.Win32;

namespace Dalvator;

/// <summary>
/// Returns user country in two letter ISO 3166-1 alpha-2 format.
/// Uses GetUserDefaultGeoName with RegionInfo fallback.
/// </summary>
public class UserCountryProvider
{
    public string GetCountryCode()
    {
        var countryCode = GetCountryCodeByGeoName();

        if (string.IsNullOrWhiteSpace(countryCode))
        {
            countryCode = RegionInfo.CurrentRegion.TwoLetterISORegionName;
        }

        return countryCode.ToUpperInvariant();
    }

    private static string? GetCountryCodeByGeoName()
    {
        // The export is looked up before GetUserDefaultGeoName is called, so a kernel32 without it
        // returns null and triggers the fallback instead of failing on the call.
        var kernel32Module = PInvoke.GetModuleHandle("kernel32.dll");
        if (kernel32Module.IsInvalid)
            return null;

        var getUserDefaultGeoNamePointer = PInvoke.GetProcAddress(kernel32Module, "GetUserDefaultGeoName");
        if (getUserDefaultGeoNamePointer.IsNull)
            return null;

        var geoName = new char[16];

        var length = PInvoke.GetUserDefaultGeoName(geoName);
        if (length <= 0)
            return null;

        // The returned length counts the terminating null, which is dropped: a two-letter name
        // returns 3 and becomes length 2.
        if (geoName[length - 1] == '\0')
        {
            length--;
        }

        if (length <= 0)
            return null;

        return new string(geoName, 0, length);
    }
}
