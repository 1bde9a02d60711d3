using System;
using System.Runtime.InteropServices;

namespace VideoCapture;

using Common;

/// <summary>
/// Handles allocation and deallocation of buffer to receive captured mouse shape image.
/// </summary>
internal unsafe class UnmanagedBuffer : BaseDisposable
{
	/// <summary>
	/// Gets a pointer to allocated buffer.
	/// </summary>
	public byte* Ptr { get; private set; }

	/// <summary>
	/// Gets buffer size in byte.
	/// </summary>
	public int Size { get; private set; }

	/// <summary>
	/// Enlarges the buffer when new size is larger than current allocated buffer size.
	/// </summary>
	/// <param name="newSize">New size in byte.</param>
	public void Enlarge(int newSize)
	{
		if (newSize <= 0)
		{
			throw new ArgumentOutOfRangeException(nameof(newSize), newSize, "New size must be positive.");
		}

		// The buffer only grows, and old contents are not kept when it reallocates.
		if (newSize > Size)
		{
			// Freeing also resets Size, so if the allocation fails the buffer is left empty, not
			// dangling.
			Free();
			Ptr = (byte*)Marshal.AllocHGlobal(newSize).ToPointer();
			Size = newSize;
		}
	}

	/// <summary>
	/// Deallocates buffer.
	/// </summary>
	public void Free()
	{
		if (Ptr != null)
		{
			try
			{
				Marshal.FreeHGlobal(new IntPtr(Ptr));
			}
			catch
			{
				// Access violation
			}
			finally
			{
				Ptr = null;
				Size = 0;
			}
		}
	}

	/// <summary>
	/// Releases the unmanaged resources used by the <see cref="UnmanagedBuffer"/>
	/// and optionally releases the managed resources.
	/// </summary>
	/// <param name="disposing">
	/// <b>true</b> to release both managed and unmanaged resources; false to release only unmanaged resources.
	/// </param>
	protected override void Dispose(bool disposing) => Free();
}
