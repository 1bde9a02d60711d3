/*
 * Keeps one raw trial-state string in a text file under the user's Local AppData folder. The file
 * sits in a fixed subfolder, and its name is built from a literal prefix and a resource suffix.
 * TryRead turns a missing file, blank content or any I/O exception into a false result, so callers
 * only ever see a value or nothing. Write stages the text in a sibling ".tmp" file and then swaps
 * it in, swallowing every failure and removing any leftover staging file afterwards.
 */
using Dalvator.Properties;
using System;
using System.IO;

namespace Dalvator
{
    internal sealed class AppDataTrialStateStore : ITrialStateStore
    {
        // Trial state stored in Local AppData.
        private static readonly string directoryPath = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
            "DataLink", "Cache", "4F7");

        private static readonly string stateFilePath = Path.Combine(
            directoryPath,
            string.Concat("rou", ProductResources.TrialState_AppData_Suffix));

        /// <summary>
        /// Returns a new 16-byte array on each access, which is the key length SkrAes128 checks for
        /// AES-128.
        /// </summary>
        public byte[] CryptoKey => new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };

        public bool TryRead(out string rawValue)
        {
            rawValue = null;
            try
            {
                if (!File.Exists(stateFilePath))
                    return false;

                string text = File.ReadAllText(stateFilePath);
                if (string.IsNullOrWhiteSpace(text))
                    return false;

                rawValue = text;
                return true;
            }
            catch
            {
                return false;
            }
        }

        public void Write(string rawValue)
        {
            string tmpPath = stateFilePath + ".tmp";
            try
            {
                Directory.CreateDirectory(directoryPath);
                File.WriteAllText(tmpPath, rawValue);

                if (File.Exists(stateFilePath))
                {
                    // Replace swaps the files without keeping a backup copy; Move is used when
                    // there is no previous file, because Replace needs an existing target.
                    File.Replace(tmpPath, stateFilePath, null, true);
                }
                else
                {
                    File.Move(tmpPath, stateFilePath);
                }
            }
            catch
            {
                // Silent failure preserves trial experience.
            }
            finally
            {
                try
                {
                    if (File.Exists(tmpPath))
                        File.Delete(tmpPath);
                }
                catch { }
            }
        }
    }
}
