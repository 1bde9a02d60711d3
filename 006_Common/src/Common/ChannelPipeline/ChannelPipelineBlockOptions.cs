using System.Threading.Channels;

namespace Common.ChannelPipeline
{
    /// <summary>
    /// 链式Channel管道的设置。
    /// </summary>
    public class ChannelPipelineBlockOptions
    {
        /// <summary>
        /// 获取或设置管道容量。
        /// 为0表是无限制，此时<see cref="FullMode"/>无效。
        /// </summary>
        public int Capacity { get; set; }

        /// <summary>
        /// 获取或设置当管道满时的操作。<br/>
        /// <see cref="BoundedChannelFullMode.Wait"/>表示当管道满时无法写入数据。<br/>
        /// <see cref="BoundedChannelFullMode.DropOldest"/>表示当管道满时移除最早的数据。<br/>
        /// <see cref="BoundedChannelFullMode.DropNewest"/>表示当管道满时移除最新的数据。<br/>
        /// <see cref="BoundedChannelFullMode.DropWrite"/>表示当管道满时丢弃写入操作。
        /// </summary>
        public BoundedChannelFullMode FullMode { get; set; }
    }
}
