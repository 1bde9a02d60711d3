/*
 * Chooses a file name from a template that does not collide with an existing file in the target
 * directory. If the template contains {w} tokens, the window title is shortened so the full path
 * stays within the length limit. A template without a counter uses its plain name when that name
 * is free, and otherwise falls back to an implicit counter suffix. For counter templates,
 * FindFirstFreeCounter probes upward in doubling steps and then binary-searches for a free
 * counter. The instance remembers the last counter per directory, extension and series key, so
 * repeated calls continue from there instead of rescanning from 1.
 */
using Dalvator.Common;
using System;
using System.IO;

namespace Dalvator
{
    public sealed class TemplateFileNameResolver
    {
        private const int MaxFullPathLength = 259; // Consistent with MAX_PATH from windef.h

        /// <summary>
        /// Identifies the directory, extension and series that cachedLastCounter belongs to. It is
        /// null when no series is cached.
        /// </summary>
        private string? cachedKey;

        /// <summary>
        /// Last counter returned for cachedKey. The next search for the same series starts here, so
        /// counters freed below it are not revisited.
        /// </summary>
        private int cachedLastCounter;

        public string Resolve(FileNameTemplate template, string directory, string extension, FileNameTemplateArgs args)
        {
            if (template == null)
            {
                throw new ArgumentNullException(nameof(template));
            }

            if (directory == null)
            {
                throw new ArgumentNullException(nameof(directory));
            }

            if (extension == null)
            {
                throw new ArgumentNullException(nameof(extension));
            }

            if (args == null)
            {
                throw new ArgumentNullException(nameof(args));
            }

            if (!template.HasCounter)
            {
                // The name has no counter, so 0 stands in for it when measuring the length.
                var argsNoCounter = AdjustArgsToFitMaxPath(template, directory, extension, args, 0);
                var explicitNoCounterFileName = template.Format(argsNoCounter, 0) + extension;
                if (!File.Exists(Path.Combine(directory, explicitNoCounterFileName)))
                {
                    // Clears the cache, so a later counter series starts searching from 1.
                    cachedKey = null;
                    cachedLastCounter = 0;
                    return explicitNoCounterFileName;
                }

                // The plain name is taken, so the same template is continued in its
                // implicit-counter form below.
                template = template.WithImplicitCounterSuffix();
            }

            // int.MaxValue gives the widest possible counter text, so the shortened title still
            // fits whatever counter is chosen.
            var adjustedArgs = AdjustArgsToFitMaxPath(template, directory, extension, args, int.MaxValue);
            // Built from the adjusted arguments. Combined with a counter through ApplyCounter, it
            // yields the final file name.
            var seriesKey = template.FormatSeriesKey(adjustedArgs);
            var cacheKey = BuildCacheKey(directory, extension, seriesKey);

            // A different directory, extension or series makes the cached counter meaningless, so
            // the search restarts at 1.
            if (!string.Equals(cachedKey, cacheKey, StringComparison.Ordinal))
            {
                cachedKey = cacheKey;
                cachedLastCounter = 0;
            }

            // The cached counter itself is checked again first: it is reused if its file has since
            // disappeared, and the search moves upward if not.
            var startCounter = cachedLastCounter > 0 ? cachedLastCounter : 1;

            var freeCounter = FindFirstFreeCounter(template, directory, extension, seriesKey, startCounter);

            cachedLastCounter = freeCounter;

            return BuildFileName(template, extension, seriesKey, freeCounter);
        }

        private static string BuildCacheKey(string directory, string extension, string seriesKey)
        {
            // Uses the full path so relative and absolute spellings of the same folder share one
            // cache entry. Newlines separate the three parts.
            return TryGetFullPath(directory) + "\n" + extension + "\n" + seriesKey;
        }

        private static string BuildFileName(FileNameTemplate template, string extension, string seriesKey, int counter)
        {
            return template.ApplyCounter(seriesKey, counter) + extension;
        }

        private static bool FileNameExists(FileNameTemplate template, string directory, string extension, string seriesKey, int counter)
        {
            var fileName = BuildFileName(template, extension, seriesKey, counter);
            return File.Exists(Path.Combine(directory, fileName));
        }

        /// <summary>
        /// Returns the first counter value in [startCounter..int.MaxValue] that doesn't exist yet.
        /// Throws if int.MaxValue already exists.
        /// </summary>
        private static int FindFirstFreeCounter(FileNameTemplate template, string directory, string extension, string seriesKey, int startCounter)
        {
            if (startCounter <= 0)
            {
                startCounter = 1;
            }

            if (!FileNameExists(template, directory, extension, seriesKey, startCounter))
            {
                return startCounter;
            }

            // The start value is taken and there is nothing above it to try.
            if (startCounter == int.MaxValue)
            {
                ThrowMaxCounterReached();
            }

            var lowFree = startCounter;
            // step is a long so the doubling cannot overflow before probe is compared with
            // int.MaxValue.
            long step = 1;
            var probe = startCounter + step;
            // Example with start 1 and counters 1–5 taken: probes 2, 3 and 5 exist and 9 is free,
            // so lowFree is 5 and high is 9. The search then tries 7 (free, high becomes 7) and 6
            // (free, high becomes 6), and returns 6.
            while (probe < int.MaxValue && FileNameExists(template, directory, extension, seriesKey, (int)probe))
            {
                lowFree = (int)probe;
                step *= 2;
                probe = startCounter + step;
            }

            int high;
            // The doubling reached the top of the range, so int.MaxValue becomes the upper bound,
            // provided that counter itself is still free.
            if (probe >= int.MaxValue)
            {
                high = int.MaxValue;
                if (FileNameExists(template, directory, extension, seriesKey, high))
                {
                    ThrowMaxCounterReached();
                }
            }
            else
            {
                high = (int)probe;
            }

            // Invariant: lowFree is a counter known to be taken and high one known to be free. The
            // loop narrows the gap until they are adjacent.
            while (lowFree + 1 < high)
            {
                var mid = lowFree + (high - lowFree) / 2;
                if (FileNameExists(template, directory, extension, seriesKey, mid))
                {
                    lowFree = mid;
                }
                else
                {
                    high = mid;
                }
            }

            return high;
        }

        private static void ThrowMaxCounterReached()
        {
            throw new IOException("Failed to resolve a unique file name: maximum counter value has been reached.");
        }

        private static FileNameTemplateArgs AdjustArgsToFitMaxPath(FileNameTemplate template, string directory,
            string extension, FileNameTemplateArgs args, int longestCounter)
        {
            // Only {w} tokens are shortened. A template without them is returned unchanged and its
            // length is not checked here.
            var windowTitleTokenCount = template.Text.CountSubstring("{w}", StringComparison.Ordinal);
            if (windowTitleTokenCount == 0)
            {
                return args;
            }

            var maxBaseNameLength = GetMaxBaseNameLength(directory, extension);
            if (maxBaseNameLength <= 0)
            {
                throw new PathTooLongException("The target directory path is too long.");
            }

            // First, estimate the "budget"
            var argsNoWndTitle = new FileNameTemplateArgs(args.Timestamp, string.Empty);
            // Formatting with an empty title measures everything in the name except the window
            // titles.
            var fileNameNoWndTitle = template.Format(argsNoWndTitle, longestCounter);
            var windowTitleBudget = maxBaseNameLength - fileNameNoWndTitle.Length;
            if (windowTitleBudget <= 0)
            {
                throw new PathTooLongException("The resulting file name is too long. Shorten the template or the target directory path.");
            }

            // Then, truncate the window name inside the template parameter
            var windowTitleLength = windowTitleBudget / windowTitleTokenCount;
            // This happens when the budget is smaller than the token count; for example, a budget
            // of 1 with 2 tokens drops the title.
            if (windowTitleLength <= 0)
            {
                return new FileNameTemplateArgs(args.Timestamp, string.Empty);
            }

            // A null title is treated as empty, so it always fits.
            var oldWindowTitle = args.WindowTitle ?? string.Empty;
            if (oldWindowTitle.Length <= windowTitleLength)
            {
                return args;
            }

            var newWindowTitle = oldWindowTitle.Substring(0, windowTitleLength);
            return new FileNameTemplateArgs(args.Timestamp, newWindowTitle);
        }

        private static int GetMaxBaseNameLength(string directory, string extension)
        {
            directory = TryGetFullPath(directory);
            directory = directory.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            // The +1 is for the separator between directory and name. Example: "C:\Shots\" is
            // trimmed to "C:\Shots" (8 characters), and with ".png" the base name may have 259 - 9
            // - 4 = 246 characters.
            var fileBaseNameMaxLength = MaxFullPathLength - (directory.Length + 1) - extension.Length;
            return fileBaseNameMaxLength;
        }

        private static string TryGetFullPath(string path)
        {
            try
            {
                return Path.GetFullPath(path);
            }
            catch
            {
                return path;
            }
        }
    }
}
