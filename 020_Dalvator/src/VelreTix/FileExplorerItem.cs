/*
 * Opens Windows Explorer with a given file selected, doing nothing if the file is absent and
 * logging any failure.
 */
using System;
using System.IO;

namespace VelreTix
{
    class FileExplorerItem
    {
        public FileExplorerItem(string filePath) 
        {
           this.filePath = filePath;
        }

        private string filePath;

        public void OpenSelected()
        {
            try
            {
                if (!File.Exists(filePath))
                {
                    return;
                }

                // The quotes keep a path that contains spaces as a single argument.
                System.Diagnostics.Process.Start("explorer.exe", "/select,\"" + filePath + "\"");
            }catch(Exception ex)
            {
                AppLogger.Logger.Error("Error opening file explorer: " + ex.Message);
            }

        }
    }
}
