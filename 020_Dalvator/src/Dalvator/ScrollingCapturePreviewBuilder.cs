/*
 * Keeps a downscaled copy of a growing ScrollingCaptureImage for display, as one level of a
 * pyramid built by 2x2 averaging. Level 0 reads the source directly, and each deeper level halves
 * width and height, rounding up. Only the current level's rows are stored; the stages in between
 * hold just a pending row and a scratch row each, and pass their output down the chain.
 * EnsureSurfaceForTarget steps down while the next level is still at least the requested size, and
 * it never steps back up. OnSourceUpdated pushes new or rewritten source rows through the chain,
 * and the copy methods write changed or all rows into a caller's buffer.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Dalvator
{
    public sealed class ScrollingCapturePreviewBuilder : IDisposable
    {
        /// <summary>
        /// Rows per unmanaged block in each PyramidLevel; blocks are added as rows are written.
        /// </summary>
        private const int LevelBlockHeight = 1024;
        /// <summary>
        /// Largest source height the pyramid is sized for; level N can hold 32768 / 2^N rows, and
        /// writing past that throws.
        /// </summary>
        private const int SourceMaxHeight = 32768;

        private readonly ScrollingCaptureImage source;

        /// <summary>
        /// Level shown now; it only grows, one step at a time in SwitchDownOneLevel.
        /// </summary>
        private int currentLevel;
        private readonly int maxLevel;

        /// <summary>
        /// Per-level width and row capacity, filled once in the constructor by repeated halving,
        /// rounding up.
        /// </summary>
        private readonly int[] levelWidths;
        private readonly int[] levelMaxHeights;

        // Stages that convert level N - 1 into level N.
        // Index 1 = raw -> level1, index 2 = level1 -> level2, and so on.
        private readonly DownsampleStage[] stages;

        /// <summary>
        /// A SourcePreviewLevel over the source at level 0, otherwise the PyramidLevel for
        /// currentLevel; null after Dispose.
        /// </summary>
        private IPreviewLevel currentStorage;

        /// <summary>
        /// Both hold the source height last pushed through the chain: processedSourceHeight decides
        /// where new rows start, and sourceHeight drives tail flushing.
        /// </summary>
        private int processedSourceHeight;
        private int sourceHeight;

        /// <summary>
        /// Dirty rows of the current level, as the half-open range [dirtyTop, dirtyBottom); the
        /// range is empty when bottom &lt;= top.
        /// </summary>
        private int dirtyTop;
        private int dirtyBottom;

        /// <summary>
        /// Bumped whenever currentLevel changes, so a changed value signals a new width, a new
        /// capacity and fully dirty content.
        /// </summary>
        private int version;

        /// <summary>
        /// Guards the fields above; where the source's SyncRoot is also needed it is taken inside
        /// this lock.
        /// </summary>
        private readonly object sync = new object();

        /// <summary>
        /// Snapshot of the current level returned by EnsureSurfaceForTarget; a non-positive target
        /// yields the all-zero default instead.
        /// </summary>
        public readonly struct PreviewSurfaceInfo
        {
            public int Level { get; }
            public int Width { get; }
            public int CapacityHeight { get; }
            public int ContentHeight { get; }
            public int Version { get; }

            public PreviewSurfaceInfo(int level, int width, int capacityHeight, int contentHeight, int version)
            {
                Level = level;
                Width = width;
                CapacityHeight = capacityHeight;
                ContentHeight = contentHeight;
                Version = version;
            }
        }

        public ScrollingCapturePreviewBuilder(ScrollingCaptureImage source)
        {
            if (source == null)
            {
                throw new ArgumentNullException(nameof(source));
            }

            this.source = source;

            // The height passed is SourceMaxHeight, so there are at least 15 levels (32768 halved
            // down to 1), and more only for sources wider than 32768.
            maxLevel = CalculateMaxLevel(source.Width, SourceMaxHeight);

            levelWidths = new int[maxLevel + 1];
            levelMaxHeights = new int[maxLevel + 1];
            stages = new DownsampleStage[maxLevel + 1];

            levelWidths[0] = source.Width;
            levelMaxHeights[0] = SourceMaxHeight;

            // Example: a 1000-wide source gives widths 1000, 500, 250, 125, 63, 32, and so on,
            // with capacities 32768, 16384, 8192, and so on.
            for (int level = 1; level <= maxLevel; level++)
            {
                levelWidths[level] = CeilDiv2(levelWidths[level - 1]);
                levelMaxHeights[level] = CeilDiv2(levelMaxHeights[level - 1]);
            }

            currentLevel = 0;
            // Starts at level 0 with no stages; a stage is created when the builder first steps
            // down to its level.
            currentStorage = new SourcePreviewLevel(source);
            processedSourceHeight = 0;
            sourceHeight = 0;
            ClearDirty();
            // Starts at 1 so it differs from the zero Version of a default PreviewSurfaceInfo.
            version = 1;
        }

        /// <summary>
        /// Frees each stage's row buffers and the current pyramid level. Earlier pyramid levels
        /// were already freed when the builder stepped past them, and the source is not disposed
        /// here.
        /// </summary>
        public void Dispose()
        {
            lock (sync)
            {
                for (int level = 1; level <= maxLevel; level++)
                {
                    stages[level]?.Dispose();
                }

                if (currentStorage is PyramidLevel pyramidLevel)
                {
                    pyramidLevel.Dispose();
                }

                currentStorage = null;
            }
        }

        public int Version
        {
            get
            {
                lock (sync)
                {
                    return version;
                }
            }
        }

        /// <summary>
        /// A modifiedFromRow below processedSourceHeight means rows already pushed have changed, so
        /// processing restarts there; otherwise only rows from processedSourceHeight onward are
        /// pushed.
        /// </summary>
        public void OnSourceUpdated(int modifiedFromRow)
        {
            lock (sync)
            {
                lock (source.SyncRoot)
                {
                    int newSourceHeight = source.Height;

                    bool rewriteHappened = modifiedFromRow < processedSourceHeight;
                    int startRow = rewriteHappened ? modifiedFromRow : processedSourceHeight;

                    // Nothing to push when the source has not grown past the restart row.
                    if (newSourceHeight <= startRow)
                    {
                        return;
                    }

                    sourceHeight = newSourceHeight;
                    processedSourceHeight = newSourceHeight;

                    // Level 0 draws straight from the source, so marking the changed rows dirty is
                    // enough.
                    if (currentLevel == 0)
                    {
                        MarkDirty(startRow, newSourceHeight - startRow);
                        return;
                    }

                    // Only reset / replay when source was rewritten before or inside
                    // the chain we have already consumed.
                    if (rewriteHappened)
                    {
                        // Aligns the restart to a multiple of 2^currentLevel so that every stage
                        // restarts on an even row of its own input, after ResetState drops its
                        // pending row. Example: level 2 and row 13 give (13 / 4) * 4 = 12.
                        int levelScale = 1 << currentLevel;
                        startRow = (startRow / levelScale) * levelScale;

                        for (int level = 1; level <= currentLevel; level++)
                        {
                            stages[level]?.ResetState();
                        }
                    }

                    // The tail flush must follow, so that an odd last row at any level is shown
                    // before its partner arrives.
                    ProcessNewSourceRows(startRow, newSourceHeight);
                    FlushTailToCurrentLevel();
                }
            }
        }

        /// <summary>
        /// Non-positive targets return the default info without touching state. Otherwise the
        /// builder may step down first, which bumps the version and marks all content dirty.
        /// </summary>
        public PreviewSurfaceInfo EnsureSurfaceForTarget(int targetWidth, int targetHeight)
        {
            if (targetWidth <= 0 || targetHeight <= 0)
            {
                return default;
            }

            lock (sync)
            {
                EnsureLowerLevelIfNeeded(targetWidth, targetHeight);

                int storageWidth = currentStorage.Width;
                int capacityHeight = levelMaxHeights[currentLevel];
                int contentHeight = GetCurrentContentHeight();

                return new PreviewSurfaceInfo(currentLevel, storageWidth, capacityHeight, contentHeight, version);
            }
        }

        /// <summary>
        /// Copies the dirty range of the current level into a caller surface with dstStride bytes
        /// per row, writing each row at its own index, then clears the range. Every path shown
        /// returns true.
        /// </summary>
        public unsafe bool TryCopyDirtyRows(
            byte* dstBase,
            int dstStride,
            int dstHeight,
            out int dirtyTopResult,
            out int dirtyHeightResult,
            out int contentHeight,
            out int contentWidth)
        {
            if (dstBase == null)
            {
                throw new ArgumentNullException(nameof(dstBase));
            }

            if (dstStride <= 0)
            {
                throw new ArgumentOutOfRangeException(nameof(dstStride));
            }

            if (dstHeight <= 0)
            {
                throw new ArgumentOutOfRangeException(nameof(dstHeight));
            }

            lock (sync)
            {
                IPreviewLevel storage = currentStorage;

                contentWidth = storage.Width;

                int top = dirtyTop;
                int bottom = dirtyBottom;

                // Empty range: reports zero rows but still returns the current content height.
                if (bottom <= top)
                {
                    dirtyTopResult = 0;
                    dirtyHeightResult = 0;
                    contentHeight = GetCurrentContentHeight();
                    ClearDirty();
                    return true;
                }

                // Level 0 is the live source, so its height and rows are read under the source's
                // SyncRoot; pyramid levels return null here and are read under sync alone.
                object readRoot = storage.ReadSyncRoot;
                if (readRoot != null)
                {
                    lock (readRoot)
                    {
                        contentHeight = storage.Height;
                        return CopyDirtyRowsCore(storage, dstBase, dstStride, dstHeight, contentHeight, top, bottom, out dirtyTopResult, out dirtyHeightResult);
                    }
                }

                contentHeight = storage.Height;
                return CopyDirtyRowsCore(storage, dstBase, dstStride, dstHeight, contentHeight, top, bottom, out dirtyTopResult, out dirtyHeightResult);
            }
        }

        /// <summary>
        /// Copies rows 0 up to the content height, capped at dstHeight, and clears the dirty range;
        /// every path shown returns true.
        /// </summary>
        public unsafe bool TryCopyAllRows(
            byte* dstBase,
            int dstStride,
            int dstHeight,
            out int contentHeight,
            out int contentWidth)
        {
            if (dstBase == null)
            {
                throw new ArgumentNullException(nameof(dstBase));
            }

            if (dstStride <= 0)
            {
                throw new ArgumentOutOfRangeException(nameof(dstStride));
            }

            if (dstHeight <= 0)
            {
                throw new ArgumentOutOfRangeException(nameof(dstHeight));
            }

            lock (sync)
            {
                IPreviewLevel storage = currentStorage;

                contentWidth = storage.Width;

                object readRoot = storage.ReadSyncRoot;
                if (readRoot != null)
                {
                    lock (readRoot)
                    {
                        contentHeight = storage.Height;
                        CopyAllRowsCore(storage, dstBase, dstStride, dstHeight, contentHeight);
                        return true;
                    }
                }

                contentHeight = storage.Height;
                CopyAllRowsCore(storage, dstBase, dstStride, dstHeight, contentHeight);
                return true;
            }
        }

        /// <summary>
        /// Example: a source 1600 wide with 4000 rows and a 300x500 target: level 1 (800x2000) and
        /// level 2 (400x1000) pass, level 3 (200 wide) fails, so the builder stays at level 2.
        /// </summary>
        private void EnsureLowerLevelIfNeeded(int targetWidth, int targetHeight)
        {
            while (currentLevel < maxLevel)
            {
                int nextLevel = currentLevel + 1;

                int nextWidth = levelWidths[nextLevel];
                int nextContentHeight = CeilDiv2(GetCurrentContentHeight());

                // To become good enough for the next step, the lower level should be
                // close to the requested target size. Upscaling stretched content destroys clarity.
                if (nextWidth < targetWidth || nextContentHeight < targetHeight)
                {
                    break;
                }

                SwitchDownOneLevel();
            }
        }

        /// <summary>
        /// Builds the next level by replaying the whole current level through its stage, then frees
        /// the current pyramid storage. Order matters: the replay reads the old storage, and the
        /// old stage is detached with SetStorage(null) before the free, so later rows go to its
        /// scratch row instead of freed memory.
        /// </summary>
        private void SwitchDownOneLevel()
        {
            int nextLevel = currentLevel + 1;

            if (nextLevel > maxLevel)
            {
                return;
            }

            PyramidLevel nextStorage = new PyramidLevel(levelWidths[nextLevel], levelMaxHeights[nextLevel], LevelBlockHeight);

            // Either way, the stage now writes into nextStorage.
            DownsampleStage stage = stages[nextLevel];
            if (stage == null)
            {
                stage = new DownsampleStage(levelWidths[nextLevel - 1], levelWidths[nextLevel], nextStorage);
                stages[nextLevel] = stage;
            }
            else
            {
                stage.SetStorage(nextStorage);
            }

            ReplayFromLevelToStage(currentStorage, stage);

            if (currentStorage is PyramidLevel previousStorage)
            {
                DownsampleStage previousStage = stages[currentLevel];
                if (previousStage != null)
                {
                    previousStage.SetStorage(null);
                }

                previousStorage.Dispose();
            }

            currentLevel = nextLevel;
            currentStorage = nextStorage;

            // The new level has a new width and capacity, so all its rows are marked dirty for the
            // next copy.
            version++;

            ClearDirty();

            int contentHeight = GetCurrentContentHeight();
            if (contentHeight > 0)
            {
                MarkDirty(0, contentHeight);
            }
        }

        /// <summary>
        /// Resets first so no pending row from earlier input pairs with row 0.
        /// </summary>
        private void ReplayFromLevelToStage(IPreviewLevel inputLevel, DownsampleStage stage)
        {
            stage.ResetState();

            int height = inputLevel.Height;
            if (height <= 0)
            {
                return;
            }

            object readRoot = inputLevel.ReadSyncRoot;
            if (readRoot != null)
            {
                lock (readRoot)
                {
                    ReplayRowsCore(inputLevel, stage, height);
                }
                return;
            }

            ReplayRowsCore(inputLevel, stage, height);
        }

        /// <summary>
        /// Example: height 5 gives output rows 0 and 1 from pairs (0,1) and (2,3); row 4 stays
        /// pending, and the flush writes output row 2 from it alone. At an even height no row is
        /// pending and the flush does nothing.
        /// </summary>
        private static unsafe void ReplayRowsCore(IPreviewLevel inputLevel, DownsampleStage stage, int height)
        {
            for (int y = 0; y < height; y++)
            {
                byte* inputRow = inputLevel.GetRowPointerUnchecked(y);
                stage.TryProcessRow(y, inputRow, out _, out _);
            }

            // Flush a trailing orphan row if the level ends with an odd row.
            stage.TryFlushPending(height - 1, out _, out _);
        }

        /// <summary>
        /// Each source row passes through stages 1 to currentLevel. A stage emits a row only when
        /// an odd row completes a pair, and its output index and pointer become the next stage's
        /// input. Example at level 2: source rows 0 to 3 give level-1 rows 0 and 1, which give
        /// level-2 row 0, the only row marked dirty.
        /// </summary>
        private unsafe void ProcessNewSourceRows(int startY, int endY)
        {
            for (int y = startY; y < endY; y++)
            {
                byte* row = source.GetRowPointerUnchecked(y);

                int rowIndex = y;
                bool producedOutput = true;

                for (int level = 1; level <= currentLevel; level++)
                {
                    DownsampleStage stage = stages[level];
                    if (stage == null)
                    {
                        producedOutput = false;
                        break;
                    }

                    if (!stage.TryProcessRow(rowIndex, row, out rowIndex, out row))
                    {
                        producedOutput = false;
                        break;
                    }
                }

                if (producedOutput)
                {
                    MarkDirty(rowIndex, 1);
                }
            }
        }

        /// <summary>
        /// For each level whose input height is odd, writes that level's last input row out on its
        /// own and carries the result down the remaining stages. Levels go upward because a flushed
        /// row can become the odd last input row of the next level, which that level's turn then
        /// flushes. The stage keeps the row pending, so when its partner arrives TryProcessRow
        /// rewrites the same output row with the real average.
        /// </summary>
        private unsafe void FlushTailToCurrentLevel()
        {
            if (currentLevel <= 0)
            {
                return;
            }

            for (int level = 1; level <= currentLevel; level++)
            {
                // Example: 7 source rows give 4 rows at level 1, so only level 1's input is odd.
                // Source row 6 is flushed to level-1 row 3, which stage 2 pairs with row 2 to
                // write level-2 row 1.
                int inputHeightAtLevel = GetHeightAtLevel(sourceHeight, level - 1);

                if ((inputHeightAtLevel & 1) == 0)
                {
                    continue;
                }

                int lastInputRowIndex = inputHeightAtLevel - 1;
                if (lastInputRowIndex < 0)
                {
                    continue;
                }

                DownsampleStage stage = stages[level];
                if (stage == null)
                {
                    break;
                }

                if (!stage.TryFlushPending(lastInputRowIndex, out int outputRowIndex, out byte* outputRow))
                {
                    continue;
                }

                bool producedOutput = true;

                for (int nextLevel = level + 1; nextLevel <= currentLevel; nextLevel++)
                {
                    DownsampleStage nextStage = stages[nextLevel];
                    if (nextStage == null)
                    {
                        producedOutput = false;
                        break;
                    }

                    if (!nextStage.TryProcessRow(outputRowIndex, outputRow, out outputRowIndex, out outputRow))
                    {
                        producedOutput = false;
                        break;
                    }
                }

                if (producedOutput)
                {
                    MarkDirty(outputRowIndex, 1);
                }
            }
        }

        /// <summary>
        /// Clamps [top, bottom) to the content height and to dstHeight before copying, and reports
        /// the clamped range; the dirty range is cleared either way.
        /// </summary>
        private unsafe bool CopyDirtyRowsCore(
            IPreviewLevel storage,
            byte* dstBase,
            int dstStride,
            int dstHeight,
            int contentHeight,
            int top,
            int bottom,
            out int dirtyTopResult,
            out int dirtyHeightResult)
        {
            if (top < 0)
            {
                top = 0;
            }

            if (bottom > contentHeight)
            {
                bottom = contentHeight;
            }

            if (bottom > dstHeight)
            {
                bottom = dstHeight;
            }

            if (bottom <= top)
            {
                dirtyTopResult = 0;
                dirtyHeightResult = 0;
                ClearDirty();
                return true;
            }

            CopyRowsFromLevelStorage(storage, top, bottom - top, dstBase, dstStride);

            dirtyTopResult = top;
            dirtyHeightResult = bottom - top;
            ClearDirty();
            return true;
        }

        private unsafe void CopyAllRowsCore(
            IPreviewLevel storage,
            byte* dstBase,
            int dstStride,
            int dstHeight,
            int contentHeight)
        {
            int rowsToCopy = contentHeight;
            if (rowsToCopy > dstHeight)
            {
                rowsToCopy = dstHeight;
            }

            if (rowsToCopy <= 0)
            {
                ClearDirty();
                return;
            }

            CopyRowsFromLevelStorage(storage, 0, rowsToCopy, dstBase, dstStride);
            ClearDirty();
        }

        /// <summary>
        /// Destination rows sit at the same index as source rows, so dstBase addresses a
        /// full-height surface. Each row copies Width * 4 bytes, cut to dstStride when the stride
        /// is smaller: width 200 gives 800 bytes, and a 640-byte stride keeps the first 160 pixels.
        /// </summary>
        private static unsafe void CopyRowsFromLevelStorage(
            IPreviewLevel storage,
            int startRow,
            int rowCount,
            byte* dstBase,
            int dstStride)
        {
            int srcStride = storage.Width * 4;

            for (int i = 0; i < rowCount; i++)
            {
                int row = startRow + i;

                byte* srcRow = storage.GetRowPointerUnchecked(row);
                byte* dstRow = dstBase + ((long)row * dstStride);

                int bytesToCopy = srcStride;
                if (bytesToCopy > dstStride)
                {
                    bytesToCopy = dstStride;
                }

                Buffer.MemoryCopy(srcRow, dstRow, dstStride, bytesToCopy);
            }
        }

        /// <summary>
        /// Widens the dirty range to cover [startRow, startRow + rowCount). It stays a single span,
        /// so marking rows 2 and 10 makes rows 2 through 10 dirty.
        /// </summary>
        private void MarkDirty(int startRow, int rowCount)
        {
            if (rowCount <= 0)
            {
                return;
            }

            int top = startRow;
            int bottom = startRow + rowCount;

            if (top < dirtyTop)
            {
                dirtyTop = top;
            }

            if (bottom > dirtyBottom)
            {
                dirtyBottom = bottom;
            }
        }

        /// <summary>
        /// int.MaxValue and 0 make the first MarkDirty set both ends.
        /// </summary>
        private void ClearDirty()
        {
            dirtyTop = int.MaxValue;
            dirtyBottom = 0;
        }

        private int GetCurrentContentHeight()
        {
            IPreviewLevel storage = currentStorage;

            object readRoot = storage.ReadSyncRoot;
            if (readRoot == null)
            {
                return storage.Height;
            }

            lock (readRoot)
            {
                return storage.Height;
            }
        }

        /// <summary>
        /// Counts halvings until both dimensions reach 1; width 1000 with height 32768 needs 15, a
        /// count set by the height.
        /// </summary>
        private static int CalculateMaxLevel(int width, int height)
        {
            int level = 0;

            while (width > 1 || height > 1)
            {
                width = CeilDiv2(width);
                height = CeilDiv2(height);
                level++;
            }

            // Always provide at least level 1, even when the source is small.
            if (level < 1)
            {
                level = 1;
            }

            return level;
        }

        /// <summary>
        /// Halves, rounding up, so an odd count keeps its last line: 5 gives 3, and zero or less
        /// gives 0.
        /// </summary>
        private static int CeilDiv2(int value)
        {
            if (value <= 0)
            {
                return 0;
            }

            return (value + 1) / 2;
        }

        /// <summary>
        /// Height after the given number of halvings, which is the row count a level reaches once
        /// its odd tail rows are flushed.
        /// </summary>
        private static int GetHeightAtLevel(int height, int level)
        {
            for (int i = 0; i < level; i++)
            {
                height = CeilDiv2(height);
            }

            return height;
        }

        /// <summary>
        /// Common read view over level 0 and the pyramid levels. ReadSyncRoot is the lock to hold
        /// while reading Height and rows, or null for levels read under sync alone.
        /// </summary>
        private interface IPreviewLevel
        {
            int Width { get; }
            int Height { get; }
            int MaxHeight { get; }
            object ReadSyncRoot { get; }

            /// <summary>
            /// Rows are Width * 4 bytes; the index is not checked.
            /// </summary>
            unsafe byte* GetRowPointerUnchecked(int y);
        }

        /// <summary>
        /// Level 0: forwards to the source and exposes the source's SyncRoot for reads.
        /// </summary>
        private sealed class SourcePreviewLevel : IPreviewLevel
        {
            private readonly ScrollingCaptureImage source;

            public int Width => source.Width;
            public int Height => source.Height;
            public int MaxHeight => SourceMaxHeight;
            public object ReadSyncRoot => source.SyncRoot;

            public SourcePreviewLevel(ScrollingCaptureImage source)
            {
                if (source == null)
                {
                    throw new ArgumentNullException(nameof(source));
                }

                this.source = source;
            }

            public unsafe byte* GetRowPointerUnchecked(int y)
            {
                return source.GetRowPointerUnchecked(y);
            }
        }

        /// <summary>
        /// One 2x2 averaging step from a level inWidth wide to one outWidth wide. Input rows arrive
        /// one at a time: an even row is copied into pendingRow, and the next odd row is averaged
        /// with it. Output goes to storage when set, otherwise to tempOutRow, which the next output
        /// overwrites, so callers pass it on at once.
        /// </summary>
        private sealed class DownsampleStage : IDisposable
        {
            private readonly int inWidth;
            private readonly int outWidth;

            private readonly int inStride;
            private readonly int outStride;

            /// <summary>
            /// A copy, so the caller's input row may change after the call.
            /// </summary>
            private IntPtr pendingRow;
            private int pendingInputRowIndex;
            private bool hasPendingRow;
            /// <summary>
            /// Set once the pending row has been written out alone, so a repeated flush does not
            /// redo it; a later partner row can still pair with it.
            /// </summary>
            private bool pendingFlushed;

            private IntPtr tempOutRow;
            /// <summary>
            /// The stage does not own this: Dispose only drops the reference, and the builder frees
            /// the PyramidLevel itself.
            /// </summary>
            private PyramidLevel storage;

            public DownsampleStage(int inWidth, int outWidth, PyramidLevel storage)
            {
                if (inWidth <= 0)
                {
                    throw new ArgumentOutOfRangeException(nameof(inWidth));
                }

                if (outWidth <= 0)
                {
                    throw new ArgumentOutOfRangeException(nameof(outWidth));
                }

                this.inWidth = inWidth;
                this.outWidth = outWidth;

                inStride = inWidth * 4;
                outStride = outWidth * 4;

                // One row of 4-byte pixels each, freed in Dispose.
                pendingRow = Marshal.AllocHGlobal(inStride);
                tempOutRow = Marshal.AllocHGlobal(outStride);

                this.storage = storage;

                pendingInputRowIndex = -1;
                hasPendingRow = false;
                pendingFlushed = false;
            }

            public void Dispose()
            {
                if (pendingRow != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(pendingRow);
                }

                if (tempOutRow != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(tempOutRow);
                }

                pendingRow = IntPtr.Zero;
                tempOutRow = IntPtr.Zero;

                storage = null;
            }

            public void SetStorage(PyramidLevel storage)
            {
                this.storage = storage;
            }

            /// <summary>
            /// Drops any pending row but keeps the buffers, so the next row fed in starts a new
            /// pair.
            /// </summary>
            public void ResetState()
            {
                pendingInputRowIndex = -1;
                hasPendingRow = false;
                pendingFlushed = false;
            }

            /// <summary>
            /// Returns true only for an odd inputRowIndex whose row inputRowIndex - 1 was stored by
            /// the previous call, writing output row inputRowIndex / 2; rows 6 and 7, for example,
            /// give row 3.
            /// </summary>
            public unsafe bool TryProcessRow(
                int inputRowIndex,
                byte* inputRow,
                out int outputRowIndex,
                out byte* outputRow)
            {
                if (inputRow == null)
                {
                    throw new ArgumentNullException(nameof(inputRow));
                }

                if (inputRowIndex < 0)
                {
                    throw new ArgumentOutOfRangeException(nameof(inputRowIndex));
                }

                outputRowIndex = 0;
                outputRow = null;

                if ((inputRowIndex & 1) == 0)
                {
                    Buffer.MemoryCopy(inputRow, (void*)pendingRow, inStride, inStride);

                    pendingInputRowIndex = inputRowIndex;
                    hasPendingRow = true;
                    pendingFlushed = false;

                    return false;
                }

                // An odd row without its even partner is kept as the pending row instead of being
                // averaged.
                if (!hasPendingRow || pendingInputRowIndex != inputRowIndex - 1)
                {
                    Buffer.MemoryCopy(inputRow, (void*)pendingRow, inStride, inStride);

                    pendingInputRowIndex = inputRowIndex;
                    hasPendingRow = true;
                    pendingFlushed = false;

                    return false;
                }

                outputRowIndex = inputRowIndex / 2;

                byte* dstRow;

                if (storage != null)
                {
                    dstRow = storage.GetRowPointerForWrite(outputRowIndex);
                }
                else
                {
                    dstRow = (byte*)(void*)tempOutRow;
                }

                byte* row0 = (byte*)(void*)pendingRow;
                byte* row1 = inputRow;

                DownsampleRow2x2(
                    row0,
                    row1,
                    inWidth,
                    dstRow,
                    outWidth
                );

                pendingInputRowIndex = -1;
                hasPendingRow = false;
                pendingFlushed = false;

                outputRow = dstRow;
                return true;
            }

            /// <summary>
            /// Writes the pending row, averaged with itself, as output row lastInputRowIndex / 2,
            /// but only if it is that last row and has not been flushed yet. It stays pending so a
            /// later partner can replace this output.
            /// </summary>
            public unsafe bool TryFlushPending(
                int lastInputRowIndex,
                out int outputRowIndex,
                out byte* outputRow)
            {
                if (lastInputRowIndex < 0)
                {
                    throw new ArgumentOutOfRangeException(nameof(lastInputRowIndex));
                }

                outputRowIndex = 0;
                outputRow = null;

                if (!hasPendingRow)
                {
                    return false;
                }

                if (pendingInputRowIndex != lastInputRowIndex)
                {
                    return false;
                }

                if (pendingFlushed)
                {
                    return false;
                }

                outputRowIndex = lastInputRowIndex / 2;

                byte* dstRow;

                if (storage != null)
                {
                    dstRow = storage.GetRowPointerForWrite(outputRowIndex);
                }
                else
                {
                    dstRow = (byte*)(void*)tempOutRow;
                }

                byte* row0 = (byte*)(void*)pendingRow;

                DownsampleRow2x2(
                    row0,
                    row0,
                    inWidth,
                    dstRow,
                    outWidth
                );

                pendingFlushed = true;
                outputRow = dstRow;
                return true;
            }

            /// <summary>
            /// Averages each 2x2 block of 32-bit pixels. The three low-order byte lanes are rounded
            /// as (sum + 2) &gt;&gt; 2, so 1 + 2 + 2 + 2 gives 2, and the fourth byte is set to
            /// 255.
            /// </summary>
            private static unsafe void DownsampleRow2x2(
                byte* row0,
                byte* row1,
                int inWidth,
                byte* dstRow,
                int outWidth)
            {
                for (int outX = 0; outX < outWidth; outX++)
                {
                    int inX0 = outX * 2;
                    int inX1 = inX0 + 1;

                    // At an odd input width the last output column has one input column, and both
                    // clamps fall back to it: inWidth 5 and outX 2 give inX0 4 and inX1 4.
                    if (inX0 >= inWidth)
                    {
                        inX0 = inWidth - 1;
                    }

                    if (inX1 >= inWidth)
                    {
                        inX1 = inX0;
                    }

                    uint p00 = *(uint*)(row0 + inX0 * 4);
                    uint p01 = *(uint*)(row0 + inX1 * 4);
                    uint p10 = *(uint*)(row1 + inX0 * 4);
                    uint p11 = *(uint*)(row1 + inX1 * 4);

                    int r =
                        ((int)(p00 & 0xFF) +
                         (int)(p01 & 0xFF) +
                         (int)(p10 & 0xFF) +
                         (int)(p11 & 0xFF) + 2) >> 2;

                    int g =
                        ((int)((p00 >> 8) & 0xFF) +
                         (int)((p01 >> 8) & 0xFF) +
                         (int)((p10 >> 8) & 0xFF) +
                         (int)((p11 >> 8) & 0xFF) + 2) >> 2;

                    int b =
                        ((int)((p00 >> 16) & 0xFF) +
                         (int)((p01 >> 16) & 0xFF) +
                         (int)((p10 >> 16) & 0xFF) +
                         (int)((p11 >> 16) & 0xFF) + 2) >> 2;

                    byte* d = dstRow + outX * 4;

                    d[0] = (byte)r;
                    d[1] = (byte)g;
                    d[2] = (byte)b;
                    d[3] = 255;
                }
            }
        }

        /// <summary>
        /// Growable image for one pyramid level, kept as unmanaged blocks of blockHeight rows
        /// allocated on demand. Height is one past the highest row written and is bounded by
        /// MaxHeight.
        /// </summary>
        private sealed class PyramidLevel : IPreviewLevel, IDisposable
        {
            private readonly int stride;
            private readonly int blockHeight;
            private readonly List<IntPtr> blocks;

            private int height;

            public int Width { get; }
            public int Height => height;
            public int MaxHeight { get; }
            public object ReadSyncRoot => null;

            public PyramidLevel(int width, int maxHeight, int blockHeight)
            {
                if (width <= 0)
                {
                    throw new ArgumentOutOfRangeException(nameof(width));
                }

                if (maxHeight <= 0)
                {
                    throw new ArgumentOutOfRangeException(nameof(maxHeight));
                }

                if (blockHeight <= 0)
                {
                    throw new ArgumentOutOfRangeException(nameof(blockHeight));
                }

                Width = width;
                MaxHeight = maxHeight;
                stride = width * 4;
                this.blockHeight = blockHeight;
                blocks = new List<IntPtr>();
                height = 0;
            }

            /// <summary>
            /// Frees every block; the builder drops its reference right after.
            /// </summary>
            public void Dispose()
            {
                for (int i = 0; i < blocks.Count; i++)
                {
                    if (blocks[i] != IntPtr.Zero)
                    {
                        Marshal.FreeHGlobal(blocks[i]);
                    }
                }

                blocks.Clear();
            }

            /// <summary>
            /// Allocates blocks up to row y if needed and raises Height; y must be below MaxHeight.
            /// </summary>
            public unsafe byte* GetRowPointerForWrite(int y)
            {
                if (y < 0)
                {
                    throw new ArgumentOutOfRangeException(nameof(y));
                }

                if (y >= MaxHeight)
                {
                    throw new ArgumentOutOfRangeException(nameof(y), "Level height exceeds MaxHeight.");
                }

                EnsureBlocksForRow(y);

                if (y >= height)
                {
                    height = y + 1;
                }

                return GetRowPointerUnchecked(y);
            }

            /// <summary>
            /// Example with 1024-row blocks: row 2500 is row 452 of block 2. Blocks are appended in
            /// order, so every row below Height has one.
            /// </summary>
            public unsafe byte* GetRowPointerUnchecked(int y)
            {
                int blockIndex = y / blockHeight;
                int rowInBlock = y - blockIndex * blockHeight;

                return (byte*)(void*)blocks[blockIndex] + rowInBlock * stride;
            }

            private void EnsureBlocksForRow(int y)
            {
                int requiredBlockIndex = y / blockHeight;

                while (blocks.Count <= requiredBlockIndex)
                {
                    blocks.Add(Marshal.AllocHGlobal(blockHeight * stride));
                }
            }
        }
    }
}
