/*
 * Runs as a helper process that shows a Windows print dialog on a chosen monitor and passes the
 * user's choice back through named shared memory. OnStartup parses the arguments, shows a
 * MainWindow, centers it on the given monitor rectangle, then opens the print dialog. The printer
 * name, the print ticket as XML, or an exception text are collected in a PrintSelectionDto. That
 * DTO is serialized as XML into an existing memory-mapped file named on the command line, and the
 * process exits with code 0, 1 or 2.
 */
using Common;
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using System.Xml;
using System.Xml.Serialization;

namespace PrintHelper
{
    public partial class App : System.Windows.Application
    {
        protected override void OnStartup(System.Windows.StartupEventArgs e)
        {
            // About handling errors: errors raised while showing the print dialog are reported in the DTO.
            // Invalid arguments or a failure to write the shared memory make the application exit with a non-zero code.

            string sharedMemoryName;
            Rectangle monitorRectangle;
            try
            {
                ParseCommandLineArguments(e, out sharedMemoryName, out monitorRectangle);
            }
            catch
            {
                // Exit code 1 means the arguments were missing, unknown or malformed, and no
                // shared memory is written.
                Shutdown(1);
                return;
            }

            // Error stays empty unless something below throws, and a cancelled dialog leaves all
            // three fields empty.
            var printSelection = new PrintSelectionDto();
            try
            {
                var dialogWindow = new MainWindow();

                // Show must come before centering, because the window handle used by SetWindowPos
                // exists only once the window has been shown.
                dialogWindow.Show();
                CenterOnMonitor(dialogWindow, monitorRectangle);

                (printSelection.PrinterName, printSelection.PrintTicketXml) = ShowPrintDialog();
            }
            catch (Exception ex)
            {
                // ToString keeps the exception type and stack trace, not only the message.
                printSelection.Error = ex.ToString();
            }
            // Without --sharedMemoryName the selection is discarded and the process still exits
            // with 0.
            if (!string.IsNullOrEmpty(sharedMemoryName))
            {
                try
                {
                    WriteDtoToSharedMemory(printSelection, sharedMemoryName);
                }
                catch
                {
                    // Exit code 2 means the mapping could not be opened or the XML did not fit
                    // into it.
                    Shutdown(2);
                    return;
                }
            }
            Shutdown();
        }

        // Private members

        private const int SWP_NOSIZE = 0x0001, SWP_NOZORDER = 0x4;

        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int X, int Y, int cx, int cy, uint uFlags);

        /// <summary>
        /// Accepts --sharedMemoryName, --x, --y, --width and --height, each followed by its value,
        /// and a repeated option keeps its last value. For "--x 1920 --y 0 --width 2560 --height
        /// 1440" the rectangle is (1920, 0, 2560, 1440).
        /// </summary>
        private static void ParseCommandLineArguments(System.Windows.StartupEventArgs e, out string sharedMemoryName, out Rectangle monitorRectangle)
        {
            sharedMemoryName = null;
            var x = 0;
            var y = 0;
            var width = 0;
            var height = 0;
            for (var index = 0; index < e.Args.Length; index++)
            {
                switch (e.Args[index])
                {
                    case "--sharedMemoryName":
                        // The index is moved onto the value, so the loop's own increment then
                        // steps past it.
                        if (++index >= e.Args.Length)
                            throw new FormatException();
                        sharedMemoryName = e.Args[index];
                        break;

                    case "--x":
                        if (++index >= e.Args.Length || !Int32.TryParse(e.Args[index], out x))
                            throw new FormatException();
                        break;

                    case "--y":
                        if (++index >= e.Args.Length || !Int32.TryParse(e.Args[index], out y))
                            throw new FormatException();
                        break;

                    case "--width":
                        if (++index >= e.Args.Length || !Int32.TryParse(e.Args[index], out width))
                            throw new FormatException();
                        break;

                    case "--height":
                        if (++index >= e.Args.Length || !Int32.TryParse(e.Args[index], out height))
                            throw new FormatException();
                        break;

                    default:
                        throw new FormatException("Unknown argument: " + e.Args[index]);
                }
            }
            // Width and height are required and must be positive. x and y default to 0 and may be
            // negative for monitors left of or above the primary one.
            if (width <= 0 || height <= 0)
                throw new FormatException();
            monitorRectangle = new Rectangle(x, y, width, height);
        }

        /// <summary>
        /// Moves the window to the monitor's top-left corner first, so the DPI read next belongs to
        /// the target monitor, then shifts it by half the free space. With a monitor width of 1920,
        /// a Width of 400 and DpiScaleX 1.5, the window spans 600 pixels and the offset is (1920 -
        /// 600) / 2 = 660.
        /// </summary>
        private static void CenterOnMonitor(System.Windows.Window window, Rectangle monitorRectangle)
        {
            // https://stackoverflow.com/questions/3967214/how-to-set-window-position-in-wpf-for-multiple-monitor-application
            var hwnd = new WindowInteropHelper(window).Handle;
            var point = new System.Drawing.Point(monitorRectangle.X, monitorRectangle.Y);
            // SWP_NOSIZE and SWP_NOZORDER make the call change only the position, so the zero size
            // and the null insert-after handle are ignored.
            if (!SetWindowPos(hwnd, IntPtr.Zero, point.X, point.Y, 0, 0, SWP_NOSIZE | SWP_NOZORDER))
                throw new WinApiException($"{nameof(SetWindowPos)}()", new Win32Exception());

            var dpi = VisualTreeHelper.GetDpi(window);
            // window.Width is in device-independent units, so it is scaled to pixels before it is
            // compared with the monitor size in pixels.
            point.Offset((monitorRectangle.Width - (int)(window.Width * dpi.DpiScaleX)) / 2, (monitorRectangle.Height - (int)(window.Height * dpi.DpiScaleY)) / 2);
            if (!SetWindowPos(hwnd, IntPtr.Zero, point.X, point.Y, 0, 0, SWP_NOSIZE | SWP_NOZORDER))
                throw new WinApiException($"{nameof(SetWindowPos)}()", new Win32Exception());
        }

        private static (string printerName, string printTicketXml) ShowPrintDialog()
        {
            var printDialog = new PrintDialog();
            // ShowDialog returns true only when the user confirmed, and false or null counts as
            // cancel.
            if (printDialog.ShowDialog() == true)
            {
                var printerName = printDialog.PrintQueue.FullName;
                using (var printTicketStream = new MemoryStream())
                {
                    printDialog.PrintTicket.SaveTo(printTicketStream);
                    var printTicketXml = Encoding.UTF8.GetString(printTicketStream.ToArray());
                    return (printerName, printTicketXml);
                }
            }
            else
                return (string.Empty, string.Empty);
        }

        /// <summary>
        /// Opens a mapping that the caller must already have created under this name, and the view
        /// covers the whole mapping from offset 0.
        /// </summary>
        private static void WriteDtoToSharedMemory(PrintSelectionDto dto, string sharedMemoryName)
        {
            using (var file = MemoryMappedFile.OpenExisting(sharedMemoryName))
            using (var stream = file.CreateViewStream(0, 0, MemoryMappedFileAccess.Write))
            {
                var serializer = new XmlSerializer(typeof(PrintSelectionDto));
                // UTF-8 without a byte order mark makes the first bytes of the mapping the start
                // of the XML text.
                using (var writer = XmlWriter.Create(stream, new XmlWriterSettings() { Encoding = new System.Text.UTF8Encoding(false) }))
                    serializer.Serialize(writer, dto);
                // A zero byte after the XML marks where the text ends inside the larger mapping.
                stream.WriteByte(0);
            }
        }
    }
}
