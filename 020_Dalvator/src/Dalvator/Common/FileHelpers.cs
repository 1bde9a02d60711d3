/*
 * Best-effort file utilities that catch every exception and report failure through a return value,
 * or not at all, instead of throwing.
 */
using System.IO;

namespace Dalvator.Common
{
    public static class FileHelpers
    {
        public static long GetFileSize(string filePath)
        {
            try
            {
                var fileInfo = new FileInfo(filePath);
                return fileInfo.Length;
            }
            catch
            {
                // -1 stands for a missing file, a bad path or an access error, because a real
                // length is never negative.
                return -1;
            }
        }

        public static void DeleteFile(string filePath)
        {
            try
            {
                if (File.Exists(filePath))
                {
                    File.Delete(filePath);
                }
            }
            catch
            {
            }
        }

        public static bool IsDirectoryWritable(string directoryPath)
        {
            try
            {
                // Probes writability by creating a randomly named file with a 1-byte buffer, which
                // the OS deletes when the stream closes.
                using (var fileStream = File.Create(
                     Path.Combine(directoryPath, Path.GetRandomFileName()),
                     1,
                     FileOptions.DeleteOnClose))
                {
                    return true;
                }
            }
            catch
            {
                return false;
            }
        }
    }
}
