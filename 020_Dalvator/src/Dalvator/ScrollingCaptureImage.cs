/*
 * Builds one tall 32-bit image, up to 32768 rows, by appending horizontal strips copied from BGRA
 * or BGRX frames of one fixed width. Rows live in unmanaged blocks of 2048 rows that are allocated
 * on first use and kept until disposal, so growth never moves rows already stored. AddFragment may
 * first drop rows from the bottom and then append, all under the lock exposed as SyncRoot, and
 * afterwards raises Updated with the first changed row. CopyTo flattens the blocks into one
 * RawImage, and GetRowPointerUnchecked gives the debug overlay direct row access.
 */
using AudioVideoCore;
using Common;
using System;
using System.Buffers;
using System.Runtime.InteropServices;
using SystemMath = System.Math;

namespace Dalvator
{
	public sealed class ScrollingCaptureImageUpdatedEventArgs : EventArgs
	{
		/// <summary>
		/// First row whose pixels may have changed; rows above it are untouched.
		/// </summary>
		public int ModifiedFromRow { get; }

		public ScrollingCaptureImageUpdatedEventArgs(int modifiedFromRow)
		{
			ModifiedFromRow = modifiedFromRow;
		}
	}

	public class ScrollingCaptureImage : SafeDisposable
	{
		public const int MaxImageHeight = 32768;

		private const int BlockHeight = 2048;

		/// <summary>
		/// 16 slots, since 32768 / 2048 leaves no remainder; an entry stays zero until its block is
		/// allocated.
		/// </summary>
		private readonly nint[] blocks = new nint[MaxImageHeight / BlockHeight + (MaxImageHeight % BlockHeight == 0 ? 0 : 1)];
		private readonly int width;
		private int height;
		/// <summary>
		/// Bytes per stored row, 4 per pixel; for width 1920 that is 7680, so each block takes 2048
		/// * 7680 = 15,728,640 bytes.
		/// </summary>
		private readonly int stride;
		/// <summary>
		/// Together with zero free lines, -1 is the empty state, so the next append moves to block
		/// 0.
		/// </summary>
		private int currentBlockIndex = -1;
		private int currentBlockFreeLineCount;
		private readonly ScrollingCaptureImageDebugOverlay debugOverlay;

		public int Width => width;
		public int Height { get { lock (InternalDisposeLockObject) return height; } }
		/// <summary>
		/// An empty image reports 1 rather than dividing by zero.
		/// </summary>
		public double AspectRatio { get { lock (InternalDisposeLockObject) return height == 0 ? 1 : (double)width / height; } }
		public object SyncRoot => InternalDisposeLockObject;

		public event EventHandler<ScrollingCaptureImageUpdatedEventArgs>? Updated;

		public ScrollingCaptureImage(int width)
		{
			if (width <= 0) throw new ArgumentOutOfRangeException(nameof(width), "Width must be positive.");

			this.width = width;
			this.stride = width * sizeof(uint);
			this.debugOverlay = new ScrollingCaptureImageDebugOverlay(this);
		}

		/// <summary>
		/// Returns the number of rows appended: fewer than lineCount only when MaxImageHeight is
		/// reached, and 0 after disposal. An overwrite count larger than the current height simply
		/// empties the image.
		/// </summary>
		public int AddFragment(RawImage image, int offsetY, int lineCount, int overwriteLineCount = 0, bool drawDebugFragmentBoundaryLine = false, int? debugFragmentIndex = null)
		{
			if (image is null) throw new ArgumentNullException(nameof(image));
			if (!image.Format.PixelFormat.In(AudioVideoCore.PixelFormat.BGRA, AudioVideoCore.PixelFormat.BGRX))
				throw new ArgumentException($"Unsupported pixel format {image.Format.PixelFormat}.", nameof(image));
			if (image.Format.Width != width)
				throw new ArgumentException("Image width must match scrolling image width.", nameof(image));
			if (offsetY < 0 || offsetY > image.Format.Height) throw new ArgumentOutOfRangeException(nameof(offsetY));
			if (lineCount < 0 || lineCount > image.Format.Height) throw new ArgumentOutOfRangeException(nameof(lineCount));
			if (offsetY + (long)lineCount > image.Format.Height) throw new ArgumentOutOfRangeException(nameof(lineCount));
			if (overwriteLineCount < 0) throw new ArgumentOutOfRangeException(nameof(overwriteLineCount));
			if (debugFragmentIndex is < 0) throw new ArgumentOutOfRangeException(nameof(debugFragmentIndex));

			int affectedHeight = 0;
			int maxAddableHeight;
			lock (InternalDisposeLockObject)
			{
				if (IsDisposed) return 0;

				if (overwriteLineCount > 0)
				{
					if (overwriteLineCount > height) overwriteLineCount = height;
					height -= overwriteLineCount;
					if (height > 0)
					{
						// Recomputes the write position from the new height: from 5000 rows,
						// dropping 1000 leaves 4000, so block (4000 - 1) / 2048 = 1 with 2048 -
						// (4000 - 2048) = 96 free lines; later blocks stay allocated and are
						// reused.
						currentBlockIndex = (height - 1) / BlockHeight;
						currentBlockFreeLineCount = BlockHeight - (height - currentBlockIndex * BlockHeight);
					}
					else
					{
						currentBlockIndex = -1;
						currentBlockFreeLineCount = 0;
					}
				}

				// Appended rows start here, so this is the first modified row reported to the
				// overlay and to Updated.
				affectedHeight = height;
				// Clamps to the space left; because height plus lineCount then never exceeds
				// 32768, the loop below never moves past the sixteenth block.
				maxAddableHeight = SystemMath.Min(lineCount, MaxImageHeight - height);
				if (maxAddableHeight == 0) return 0;
				lineCount = maxAddableHeight;

				// Fills the current block, then moves to the next, allocating it only if it was
				// never used: with 48 free lines and 100 to add, 48 rows go to the current block
				// and 52 to the next.
				while (lineCount > 0)
				{
					if (currentBlockFreeLineCount == 0)
					{
						if (blocks[currentBlockIndex + 1] == IntPtr.Zero)
							blocks[currentBlockIndex + 1] = Marshal.AllocHGlobal(BlockHeight * stride);
						currentBlockIndex += 1;
						currentBlockFreeLineCount = BlockHeight;
					}

					int blockLineCount = SystemMath.Min(lineCount, currentBlockFreeLineCount);
					CopyLines(image, offsetY, blockLineCount);
					offsetY += blockLineCount;
					lineCount -= blockLineCount;
					currentBlockFreeLineCount -= blockLineCount;
					height += blockLineCount;
				}

				debugOverlay.DrawAddedFragmentDebugDecorations(affectedHeight, height,
					drawDebugFragmentBoundaryLine, debugFragmentIndex);
			}

			// Raised after the lock is released, so handlers do not run while holding it.
			Updated?.Invoke(this, new ScrollingCaptureImageUpdatedEventArgs(affectedHeight));
			return maxAddableHeight;
		}

		/// <summary>
		/// The destination must already match this width and the current height; blocks are copied
		/// in order, advancing the destination by its own stride, which may differ from the block
		/// stride.
		/// </summary>
		public unsafe void CopyTo(RawImage image)
		{
			if (image is null) throw new ArgumentNullException(nameof(image));
			if (!image.Format.PixelFormat.In(AudioVideoCore.PixelFormat.BGRA, AudioVideoCore.PixelFormat.BGRX))
				throw new ArgumentException($"Unsupported pixel format {image.Format.PixelFormat}.", nameof(image));

			lock (InternalDisposeLockObject)
			{
				if (IsDisposed) return;

				if (image.Format.Width != width || image.Format.Height != height)
					throw new ArgumentException("Image dimensions are wrong.", nameof(image));

				using var pin = image.Data[0].Pin();
				byte* dstPtr = (byte*)pin.Pointer;
				int remainingHeight = height;
				for (int blockIndex = 0; remainingHeight > 0; ++blockIndex)
				{
					byte* blockPtr = (byte*)blocks[blockIndex];
					int blockImageHeight = SystemMath.Min(remainingHeight, BlockHeight);
					RawImage.CopyRegion(blockPtr, stride, dstPtr, image.Stride[0], stride, blockImageHeight);
					dstPtr += blockImageHeight * image.Stride[0];
					remainingHeight -= blockImageHeight;
				}
			}
		}

		public unsafe byte* GetRowPointerUnchecked(int y)
		{
			int blockIndex = y / BlockHeight;
			int lineIndex = y - blockIndex * BlockHeight;
			return (byte*)blocks[blockIndex] + lineIndex * stride;
		}

		/// <summary>
		/// Writes at the first free row of the current block; AddFragment splits strips so that one
		/// call never crosses a block end.
		/// </summary>
		private unsafe void CopyLines(RawImage image, int offsetY, int lineCount)
		{
			if (lineCount > currentBlockFreeLineCount)
				throw new ArgumentOutOfRangeException(nameof(lineCount), "lineCount cannot exceed currentBlockFreeLineCount.");

			using var pin = image.Data[0].Pin();
			byte* srcPtr = (byte*)pin.Pointer + offsetY * image.Stride[0];
			byte* dstPtr = (byte*)blocks[currentBlockIndex] + (BlockHeight - currentBlockFreeLineCount) * stride;
			RawImage.CopyRegion(srcPtr, image.Stride[0], dstPtr, stride, stride, lineCount);
		}

		/// <summary>
		/// Frees every allocated block and returns to the empty write state.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			for (int i = 0; i < blocks.Length; ++i)
			{
				if (blocks[i] != IntPtr.Zero)
				{
					Marshal.FreeHGlobal(blocks[i]);
					blocks[i] = IntPtr.Zero;
				}
			}
			currentBlockIndex = -1;
			currentBlockFreeLineCount = 0;
		}
	}
}
