using Microsoft.Extensions.Logging;
using System;

namespace Dalvator
{
	/// <summary>
	/// Finds how far the content scrolled between two frames. Each row is hashed in vertical
	/// stripes (<see cref="PreprocessedFrame.RowHash"/>, Stripes per row) and whole
	/// (<see cref="PreprocessedFrame.Key"/>). Rows equal at the same y at the top and bottom are
	/// fixed headers/footers, stripes that did not change at all are fixed side panels; the shift
	/// is the one under which the most remaining cells of the current frame match the previous
	/// frame. Cells equal to the cell above carry nothing (blank areas) and are skipped.
	/// </summary>
	public sealed class ScrollingCaptureShiftDetector
	{
		private const int StripeWidth = 64;
		private const int MaxStripes = 16;
		// A shift is taken only when at least this many cells were compared and 3/4 of them match.
		private const int MinComparedCells = 8;

		private readonly int width;
		private readonly int height;
		private readonly ILogger logger;

		public ScrollingCaptureShiftDetector(int width, int height, ILogger<ScrollingCaptureShiftDetector> logger)
		{
			this.width = width;
			this.height = height;
			this.logger = logger;
		}

		/// <summary>
		/// Hashes a BGRA frame (stride width * 4) row by row; alpha is ignored.
		/// </summary>
		public static unsafe PreprocessedFrame Preprocess(nint pixels, int width, int height)
		{
			int stripes = Math.Clamp(width / StripeWidth, 1, MaxStripes);
			var rowHash = new uint[height * stripes];
			var key = new ulong[height];
			for (int y = 0; y < height; ++y)
			{
				uint* row = (uint*)pixels + (long)y * width;
				ulong rowKey = 14695981039346656037UL;
				for (int s = 0; s < stripes; ++s)
				{
					uint hash = 2166136261U;
					for (int x = s * width / stripes, x1 = (s + 1) * width / stripes; x < x1; ++x)
						hash = (hash ^ (row[x] & 0x00FFFFFF)) * 16777619U;
					rowHash[y * stripes + s] = hash;
					rowKey = (rowKey ^ hash) * 1099511628211UL;
				}
				key[y] = rowKey;
			}
			return new PreprocessedFrame(width, height, stripes, rowHash, key);
		}

		/// <summary>
		/// Returns the number of rows the content moved up from prev to cur (negative when it moved
		/// down, 0 when it did not move), or null when no shift is reliable. For a positive shift,
		/// firstRowY1 is the y in cur of the first row of new content, but at least half a shift
		/// below the fixed header, so that the seam placed half a shift above it stays in content.
		/// </summary>
		public int? FindVerticalShift(PreprocessedFrame prev, PreprocessedFrame cur, out int firstRowY1, int frameIndex)
		{
			firstRowY1 = 0;
			if (prev.Width != width || prev.Height != height || cur.Width != width || cur.Height != height)
				throw new ArgumentException("Frame dimensions do not match.");

			int stripes = cur.Stripes;
			int top = 0;
			while (top < height && prev.Key[top] == cur.Key[top]) ++top;
			if (top == height) return 0;
			int bottom = height;
			while (prev.Key[bottom - 1] == cur.Key[bottom - 1]) --bottom;

			Span<bool> moving = stackalloc bool[stripes];
			for (int i = top * stripes; i < bottom * stripes; ++i)
				if (prev.RowHash[i] != cur.RowHash[i]) moving[i % stripes] = true;

			// The cells of cur that are compared, row by row; rowStart[y] is where row y's begin.
			var cells = new int[height * stripes];
			var rowStart = new int[height + 1];
			for (int y = 0, n = 0; y < height; rowStart[++y] = n)
				for (int s = 0, i = y * stripes; s < stripes; ++s, ++i)
					if (moving[s] && (y == 0 || cur.RowHash[i] != cur.RowHash[i - stripes])) cells[n++] = i;

			int bestShift = 0, bestMatched = -1, secondMatched = -1;
			for (int shift = top - bottom + 1; shift < bottom - top; ++shift)
			{
				int from = rowStart[Math.Max(top, top - shift)], to = rowStart[Math.Min(bottom, bottom - shift)];
				int compared = to - from;
				// Every 16th cell first: a wrong shift mostly fails there, at a sixteenth of the cost.
				if (compared < MinComparedCells
					|| CountMismatches(prev, cur, cells, from, to, 16, shift, compared / 32) > compared / 32) continue;
				int mismatched = CountMismatches(prev, cur, cells, from, to, 1, shift, compared / 4);
				if (mismatched > compared / 4) continue;

				int matched = compared - mismatched;
				if (matched > bestMatched)
				{
					secondMatched = bestMatched;
					bestMatched = matched;
					bestShift = shift;
				}
				else if (matched > secondMatched) secondMatched = matched;
			}

			if (bestMatched < 0 || secondMatched == bestMatched)
			{
				logger.LogDebug("Frame {FrameIndex}: no reliable shift (rows {Top}-{Bottom} changed).", frameIndex, top, bottom);
				return null;
			}

			if (bestShift > 0) firstRowY1 = Math.Max(bottom - bestShift, top + bestShift / 2);
			logger.LogTrace("Frame {FrameIndex}: shift {Shift}, first row {FirstRowY1}.", frameIndex, bestShift, firstRowY1);
			return bestShift;
		}

		/// <summary>
		/// Counts the cells from every step-th one that differ from prev's cell shift rows lower,
		/// stopping once more than limit differ.
		/// </summary>
		private static int CountMismatches(PreprocessedFrame prev, PreprocessedFrame cur, int[] cells,
			int from, int to, int step, int shift, int limit)
		{
			int offset = shift * cur.Stripes, mismatched = 0;
			for (int j = from; j < to && mismatched <= limit; j += step)
				if (cur.RowHash[cells[j]] != prev.RowHash[cells[j] + offset]) ++mismatched;
			return mismatched;
		}
	}
}
