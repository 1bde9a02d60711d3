using System;
using System.Buffers;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace VideoCapture;

using AudioVideoCore;
using Common;

/// <summary>
/// Represents a <see cref="RawImage"/> which backed with unmanaged resource.
/// </summary>
public unsafe class UnmanagedRawImage : RawImage
{
	/// <summary>
	/// Initializes a new instance of the <see cref="UnmanagedRawImage"/> class.
	/// </summary>
	/// <param name="format">The <see cref="ImageFormat"/> describing the image format.</param>
	/// <param name="srcData">Image data pointer.</param>
	/// <param name="stride">Stride of image in byte.</param>
	/// <remarks>
	/// Image data will be copied to the newly allocated memory once constructor is called.
	/// </remarks>
	public UnmanagedRawImage(ImageFormat format, void* srcData, int stride)
		: base(format, GetData(format, srcData, stride), new[] { stride })
	{
	}

	private static IReadOnlyList<Memory<byte>> GetData(ImageFormat format, void* srcData, int stride)
	{
		if (format == null)
		{
			throw new ArgumentNullException(nameof(format));
		}

		if (srcData == null)
		{
			throw new ArgumentNullException(nameof(srcData));
		}

		if (stride <= 0)
		{
			throw new ArgumentException("Stride value must be positive.", nameof(stride));
		}

		// The copy assumes the source holds at least height * stride bytes, which is the mapped
		// row pitch times the rows.
		var dataSize = format.Height * stride;
		var dstData = Marshal.AllocHGlobal(dataSize);
		Buffer.MemoryCopy(srcData, dstData.ToPointer(), dataSize, dataSize);

		// Note: Base class will take the ownership of this memory pointer
		var memoryManager = new UnmanagedMemoryManager<byte>((byte*)dstData.ToPointer(), dataSize);
		return new[] { memoryManager.Memory };
	}

	/// <summary>
	/// Releases the unmanaged resources used by the <see cref="UnmanagedRawImage"/>
	/// and optionally releases the managed resources.
	/// </summary>
	/// <param name="disposing">
	/// <b>true</b> to release both managed and unmanaged resources; false to release only unmanaged resources.
	/// </param>
	protected override void Dispose(bool disposing)
	{
		// The memory pointer allocated in GetData() must be released at the end.
		var syncData = Data[0].Pin();
		try
		{
			Marshal.FreeHGlobal(new IntPtr(syncData.Pointer));
		}
		finally
		{
			syncData.Dispose();
		}

		base.Dispose(disposing);
	}
}
