/*
 * Reads one string value from a property store, accepting only a wide-string PROPVARIANT with a
 * non-null pointer. Any other type, a null string or a failed GetValue returns false with the
 * value left null.
 */
using Windows.Win32;
using Windows.Win32.Foundation;
using Windows.Win32.System.Com;
using Windows.Win32.System.Com.StructuredStorage;
using Windows.Win32.System.Variant;
using Windows.Win32.UI.Shell.PropertiesSystem;

namespace AudioDevices
{
    /// <summary>
    /// https://learn.microsoft.com/en-us/windows/win32/api/propidl/ns-propidl-propvariant
    /// https://learn.microsoft.com/en-us/windows/win32/stg/structured-storage-property-set-and-property-serialization
    /// </summary>
    internal static class PropVariantHelper
    {
        public static unsafe bool TryReadStringProperty(IPropertyStore* propertyStore, PROPERTYKEY key, out string? value)
        {
            value = null;

            PROPVARIANT property;
            HRESULT result = propertyStore->GetValue(in key, out property);
            if (result.Failed)
            {
                return false;
            }

            // From here on the PROPVARIANT must be cleared on every exit, including the early
            // false returns.
            try
            {
                if (property.Anonymous.Anonymous.vt != VARENUM.VT_LPWSTR)
                {
                    return false;
                }

                PWSTR pwszVal = property.Anonymous.Anonymous.Anonymous.pwszVal;
                if (pwszVal.Value == null)
                {
                    return false;
                }

                // The string is copied to managed memory before PropVariantClear frees the native
                // buffer in finally.
                value = pwszVal.ToString();
                return true;
            }
            finally
            {
                PInvoke.PropVariantClear(ref property);
            }
        }
    }
}
