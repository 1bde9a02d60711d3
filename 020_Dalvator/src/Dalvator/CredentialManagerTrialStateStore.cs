/*
 * Keeps one string as a generic Windows Credential Manager entry, stored as UTF-8 bytes in the
 * credential blob under a fixed target name. TryRead calls CredRead, copies the native blob into a
 * managed array and releases the native memory in finally. It returns false for a missing, empty
 * or whitespace value, or when any exception is raised. Write pins the name and bytes for the
 * duration of CredWrite and does not report whether the write succeeded.
 */
#nullable enable

using System;
using System.Text;
using System.Windows;
using Windows.Win32;
using Windows.Win32.Foundation;
using Windows.Win32.Security.Credentials;

namespace Dalvator;

internal sealed class CredentialManagerTrialStateStore : ITrialStateStore
{
  /// <summary>
  /// Built once per process from a fixed prefix and a resource suffix. The same name must be used
  /// for reading and writing.
  /// </summary>
  private static readonly string TargetName = string.Concat("Sync.9J4D2", Properties.ProductResources.TrialState_CredentialManager_Suffix);

  /// <summary>
  /// Returns a new 16-byte array on each access.
  /// </summary>
  public byte[] CryptoKey => new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };

  public bool TryRead(out string? rawValue)
  {
    rawValue = null;
    unsafe
    {
      CREDENTIALW* credential = null;
      try
      {
        // Pinning keeps the string's address valid while CredRead uses it. On success, CredRead
        // points credential at memory allocated by the system.
        fixed (char* targetName = TargetName)
        {
          if (!PInvoke.CredRead(targetName, CRED_TYPE.CRED_TYPE_GENERIC, 0, &credential))
          {
            return false;
          }
        }

        if (credential == null || credential->CredentialBlob == null)
        {
          return false;
        }

        // A blob size above int.MaxValue throws OverflowException, which the catch turns into
        // false.
        var blobBytes = checked((int)credential->CredentialBlobSize);
        if (blobBytes <= 0)
        {
          return false;
        }

        var managedBytes = new byte[blobBytes];
        // The bytes are copied before the finally block frees the native buffer.
        System.Runtime.InteropServices.Marshal.Copy((IntPtr)credential->CredentialBlob, managedBytes, 0, blobBytes);
        var rawText = Encoding.UTF8.GetString(managedBytes);
        if (string.IsNullOrWhiteSpace(rawText))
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
      finally
      {
        // credential is set only when CredRead succeeded, so CredFree runs only on memory it
        // allocated.
        if (credential != null)
        {
          PInvoke.CredFree(credential);
        }
      }
    }
  }

  public void Write(string rawValue)
  {
    var blobBytes = Encoding.UTF8.GetBytes(rawValue);
    unsafe
    {
      try
      {
        fixed (char* targetName = TargetName)
        fixed (byte* blobPtr = blobBytes)
        {
          // CRED_PERSIST_LOCAL_MACHINE keeps the entry across logon sessions on this computer.
          var credential = new CREDENTIALW
          {
            Type = CRED_TYPE.CRED_TYPE_GENERIC,
            TargetName = targetName,
            CredentialBlobSize = checked((uint)blobBytes.Length),
            CredentialBlob = blobPtr,
            Persist = CRED_PERSIST.CRED_PERSIST_LOCAL_MACHINE,
          };

          _ = PInvoke.CredWrite(&credential, 0);
        }
      }
      catch
      {
      }
    }
  }
}
