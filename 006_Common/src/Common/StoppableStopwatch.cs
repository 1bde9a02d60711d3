/*
 * Measures running time across any number of start and stop cycles, leaving out the paused spans.
 * All state is guarded by one lock, so it can be used from several threads.
 */
using System.Diagnostics;

namespace Common
{
    /// <summary>
    /// 可终止和重新启动的秒表。
    /// </summary>
    public class StoppableStopwatch
    {
        /// <summary>
        /// 获取一个值，表示当前实例的计时器是否正在运行。
        /// </summary>
        public bool IsStarted
        {
            get
            {
                lock (this.lockObject) return this.isStarted;
            }
        }

        /// <summary>
        /// 获取每秒中计时器滴答声的频率。
        /// </summary>
        public long Frequency { get; } = Stopwatch.Frequency;

        private readonly object lockObject = new object();
        private bool isStarted;
        private long startTimestamp;
        private long stopTimestamp;

        /// <summary>
        /// 开始或恢复测量经过的时间。
        /// </summary>
        public void Start()
        {
            lock (this.lockObject)
            {
                if (this.isStarted) return;
                this.isStarted = true;
                // Shifts the start forward by the length of the pause. For example, start at 100,
                // stop at 150 and restart at 200 gives startTimestamp 150, so at 230 the reading
                // is 80 = 50 + 30. On the first start both fields are 0, so startTimestamp becomes
                // the current tick.
                this.startTimestamp += Stopwatch.GetTimestamp() - this.stopTimestamp;
            }
        }

        /// <summary>
        /// 停止测量经过的时间。
        /// </summary>
        public void Stop()
        {
            lock (this.lockObject)
            {
                if (!this.isStarted) return;
                this.isStarted = false;
                this.stopTimestamp = Stopwatch.GetTimestamp();
            }
        }

        /// <summary>
        /// 获取当前实例测量得出的总经过时间(开关计时器都算)。(单位和<see cref="Frequency"/>一致)
        /// </summary>
        public long GetTimestamp()
        {
            lock (this.lockObject)
            {
                return this.GetTimestamp(out _);
            }
        }

        /// <summary>
        /// 获取当前实例测量得出的总经过时间(开关计时器都算)。(单位和<see cref="Frequency"/>一致)
        /// </summary>
        public long GetTimestamp(out bool isStarted)
        {
            lock (this.lockObject)
            {
                isStarted = this.isStarted;
                // While stopped, the reading is frozen at stopTimestamp minus the adjusted start.
                // Values are in Stopwatch ticks, Frequency of them per second.
                return (this.isStarted ? Stopwatch.GetTimestamp() : this.stopTimestamp) - this.startTimestamp;
            }
        }
    }
}
