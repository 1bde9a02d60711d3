namespace Common.ChannelPipeline
{
    /// <summary>
    /// An item with a tag that tells which source it came from. Item is null for the end marker of
    /// a source that failed.
    /// </summary>
    public sealed class TaggedItem<TItem, TTag>
    {
        public TItem? Item { get; }

        public TTag Tag { get; }

        public TaggedItem(TItem? item, TTag tag)
        {
            Item = item;
            Tag = tag;
        }
    }

    public static class TaggedItem
    {
        public static TaggedItem<TItem, TTag> Create<TItem, TTag>(TItem? item, TTag tag) => new(item, tag);
    }
}
