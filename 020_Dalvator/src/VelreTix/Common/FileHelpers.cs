/*
 * File helpers that report failure through their return value or ignore it, instead of throwing;
 * callers cannot tell whether a delete happened.
 */
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Controls;
using System.Windows;


namespace VelreTix.Common
{
    public static class FileHelpers
    {
        public static long GetFileSize(string filePath)
        {
            try
            {
                FileInfo f = new FileInfo(filePath);
                return f.Length;
            }
            catch
            {
                // Any failure, including a missing file, gives -1, which keeps it distinct from an
                // empty file (0).
                return -1;
            }
        }

        public static void DeleteFile(string filePath)
        {
            try
            {
                File.Delete(filePath);
            }
            catch
            {
            }
        }
    }
}
