/*
 * Reserves a unique GUID-named path in the temp folder without creating a file, and on Dispose
 * deletes any file at that path, ignoring errors.
 */
using System;
using System.IO;

namespace Dalvator.Common
{
    public class TempFile : IDisposable
    {
        public string Path { get; }

        public TempFile(string fileExtension = ".tmp")
        {
            // The extension is appended as is, so it must include its leading dot.
            Path = System.IO.Path.GetTempPath() + Guid.NewGuid().ToString() + fileExtension;
        }

        public void Dispose()
        {
            try
            {
                if (File.Exists(Path))
                {
                    File.Delete(Path);
                }
            }
            catch
            {
            }
        }
    }
}
