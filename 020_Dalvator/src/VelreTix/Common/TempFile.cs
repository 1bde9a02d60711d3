/*
 * Gives a unique temp path and deletes it on Dispose. The file itself is never created here.
 */
using System;
using System.IO;

namespace VelreTix.Common;

public class TempFile : IDisposable
{
    public TempFile(string fileExtension = ".tmp")
    {
        // GetTempPath ends with a separator. The extension must include its own dot.
        Path = System.IO.Path.GetTempPath() + Guid.NewGuid() + fileExtension;
    }

    public string Path { get; }

    public void Dispose()
    {
        // Deletion errors are swallowed so that Dispose never throws.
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
