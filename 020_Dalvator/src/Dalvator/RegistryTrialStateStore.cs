/*
 * Keeps one string as a registry string value under a fixed key in HKEY_CURRENT_USER. CA1416 is
 * suppressed for the Windows-only registry API. TryRead opens the key read-only, and Write creates
 * the key path when it is missing. Both swallow exceptions.
 */
#pragma warning disable CA1416

#nullable enable

using System;
using Microsoft.Win32;

namespace Dalvator;

/// <summary>
/// Persists trial state in the current user's registry hive.
/// </summary>
internal sealed class RegistryTrialStateStore : ITrialStateStore
{
  private static readonly string ValueName = string.Concat("p", Properties.ProductResources.TrialState_Registry_Suffix);
  private const string KeyPath = @"Software\ClrBridge\Catalog\6D2";

  public byte[] CryptoKey => new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };

  public bool TryRead(out string? rawValue)
  {
    rawValue = null;
    try
    {
      using var key = Registry.CurrentUser.OpenSubKey(KeyPath, writable: false);
      if (key == null)
      {
        return false;
      }

      var registryValue = key.GetValue(ValueName);
      // A value of another kind, such as a DWORD read back as an int, fails the pattern and is
      // treated as absent.
      if (registryValue is not string rawText || string.IsNullOrWhiteSpace(rawText))
      {
        return false;
      }

      rawValue = rawText;
      return true;
    }
    catch
    {
      return false;
    }
  }

  /// <summary>
  /// Stores the serialized state under the current user's registry key.
  /// </summary>
  /// <param name="rawValue">Protected serialized trial state.</param>
  public void Write(string rawValue)
  {
    try
    {
      // CreateSubKey opens the existing key or creates every missing level of the path.
      using var key = Registry.CurrentUser.CreateSubKey(KeyPath, writable: true);
      if (key == null)
      {
        return;
      }

      // Replaces any earlier value of the same name.
      key.SetValue(ValueName, rawValue, RegistryValueKind.String);
    }
    catch
    {
    }
  }
}
