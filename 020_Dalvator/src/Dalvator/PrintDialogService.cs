/*
 * Runs printer selection in a separate PrintHelper.exe process and keeps the chosen printer name
 * and ticket. Show opens a tiny transparent dialog owned by the caller's window. When that dialog
 * loads, it starts the helper over the owner's monitor and waits for it to exit. The answer is
 * then read from a uniquely named shared-memory block as NUL-terminated PrintSelectionDto XML.
 * PrinterName and PrintTicket change only on success and otherwise keep any earlier values.
 */
using Dalvator.Properties;
using Microsoft.Extensions.Logging;
using System;
using System.Diagnostics;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.Printing;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Xml.Serialization;

namespace Dalvator
{
	public class PrintDialogService
	{
		/// <summary>
		/// Size of the shared block, 2 MiB. The reply and its NUL terminator must fit inside it.
		/// </summary>
		private const int SharedMemorySize = 1024 * 1024 * 2;

		private readonly ILogger logger;

		private readonly string helperProcessPath;

		public string? PrinterName { get; private set; } = null;

		public PrintTicket? PrintTicket { get; private set; } = null;

		public PrintDialogService(ILogger<PrintDialogService> logger)
		{
			this.logger = logger;

			helperProcessPath = Path.Combine(AppContext.BaseDirectory, "PrintHelper.exe");
		}

		/// <summary>
		/// ShowDialog blocks until the Loaded handler closes the hidden window, so result is final
		/// when it returns. Any exception is logged and turns into false.
		/// </summary>
		public bool Show(Window owner)
		{
			bool result = false;

			Window invisibleWindow = new Window
			{
				Owner = owner,
				ShowInTaskbar = false,
				WindowStyle = WindowStyle.None,
				ResizeMode = ResizeMode.NoResize,
				Width = 1,
				Height = 1,
				WindowStartupLocation = WindowStartupLocation.CenterOwner,
				Topmost = true,
				AllowsTransparency = true,
				Background = Brushes.Transparent
			};

			invisibleWindow.Loaded += async (s, e) =>
			{
				var ownerTopmost = owner.Topmost;
				try
				{
					owner.Topmost = false; // Disable topmost because it break the dialog
					result = await ShowAndProcessResult(owner.GetMonitor().GetRectangle());
				}
				catch (Exception ex)
				{
					logger.LogError(ex, "Failed to show print dialog");
					result = false;
				}
				finally
				{
					// Restores the owner's Topmost flag, and closing the window ends ShowDialog.
					owner.Topmost = ownerTopmost;
					invisibleWindow.Close();
				}
			};

			invisibleWindow.ShowDialog();

			return result;
		}

		private async Task<bool> ShowAndProcessResult(System.Drawing.Rectangle monitorRectangle)
		{
			// A new GUID keeps the map name unique per call. The helper receives it on its command
			// line together with the monitor bounds.
			string mapName = $"Skrinshoter_{Guid.NewGuid()}";

			using MemoryMappedFile mmf = MemoryMappedFile.CreateNew(mapName, SharedMemorySize);

			ProcessStartInfo psi = new ProcessStartInfo
			{
				FileName = helperProcessPath,
				Arguments = $"--sharedMemoryName \"{mapName}\" --x {monitorRectangle.X} --y {monitorRectangle.Y} --width {monitorRectangle.Width} --height {monitorRectangle.Height}",
				UseShellExecute = false,
				CreateNoWindow = true,
			};

			using (Process proc = Process.Start(psi))
			{
				// Waiting on a pool thread keeps the UI dispatcher running while the helper is
				// open.
				await Task.Run(proc.WaitForExit);
				if (proc.ExitCode != 0)
				{
					logger.LogError("Process {processName} exited with code {exitCode}", Path.GetFileName(helperProcessPath), proc.ExitCode);
					return false;
				}
			}
			// The block is read only after the helper exits with code 0. The mapping stays alive
			// because mmf is disposed only when this method ends.
			PrintSelectionDto? dto = ReadDtoFromSharedMemory(mmf);
			if (!string.IsNullOrEmpty(dto.Error))
			{
				logger.LogError(dto.Error);
				return false;
			}
			if (string.IsNullOrEmpty(dto.PrinterName) || string.IsNullOrEmpty(dto.PrintTicketXml))
			{
				return false;
			}

			PrinterName = dto.PrinterName;
			using (MemoryStream ms = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(dto.PrintTicketXml)))
			{
				PrintTicket = new PrintTicket(ms);
			}

			logger.LogInformation("Printer name: {printerName}", PrinterName);
			return true;
		}

		/// <summary>
		/// Deserializes the bytes before the first zero byte. A zero at offset 0, meaning nothing
		/// was written, throws.
		/// </summary>
		private static PrintSelectionDto ReadDtoFromSharedMemory(MemoryMappedFile memoryMappedFile)
		{
			using MemoryMappedViewStream viewStream = memoryMappedFile.CreateViewStream(0, 0, MemoryMappedFileAccess.Read);

			byte[] buffer = new byte[SharedMemorySize];
			int bytesRead = viewStream.Read(buffer, 0, buffer.Length);
			if (bytesRead <= 0)
			{
				throw new InvalidOperationException("Error reading from shared memory object.");
			}

			int nulIndex = Array.IndexOf(buffer, (byte)0, 0, bytesRead);
			if (nulIndex <= 0)
			{
				throw new InvalidOperationException("No NUL terminator found in shared memory object.");
			}

			XmlSerializer serializerReceive = new XmlSerializer(typeof(PrintSelectionDto));
			using (MemoryStream ms = new MemoryStream(buffer, 0, nulIndex, writable: false))
			using (System.Xml.XmlReader reader = System.Xml.XmlReader.Create(ms))
			{
				return (PrintSelectionDto)serializerReceive.Deserialize(reader);
			}
		}
	}
}
