using System;
using System.Linq;
using System.Threading.Channels;
using System.Threading.Tasks;
using Common.ChannelPipeline;
using Xunit;

namespace Foundation.Tests;

public class ChannelPipelineTests
{
    [Fact]
    public async Task ItemsComeOutOfTheJoinInKeyOrder()
    {
        var video = Source(0, 30, 60, 90);
        var audio = Source(10, 20, 70);
        var taggedVideo = TransformBlock.Create(video, x => TaggedItem.Create<int?, int>(x, 0));
        var taggedAudio = TransformBlock.Create(audio, x => TaggedItem.Create<int?, int>(x, 1));
        var join = OrderedJoinBlock.Create(new[] { taggedVideo.Reader, taggedAudio.Reader }, x => x.Item!.Value);
        var written = new System.Collections.Generic.List<(int?, int)>();
        var consume = ConsumeBlock.Create(join.Reader, x => written.Add((x.Item, x.Tag)));

        await Task.WhenAll(taggedVideo.RunAsync(), taggedAudio.RunAsync(), join.RunAsync(), consume.RunAsync());

        Assert.Equal(new (int?, int)[] { (0, 0), (10, 1), (20, 1), (30, 0), (60, 0), (70, 1), (90, 0) }, written);
    }

    [Fact]
    public async Task AnErrorReachesTheEndAfterTheCompletionItems()
    {
        var transform = TransformBlock.Create(
            Source(1, 2, 0),
            x => 10 / x,
            ex => ex is DivideByZeroException ? new[] { -1 } : Array.Empty<int>());
        var join = OrderedJoinBlock.Create(new[] { transform.Reader }, x => x);
        var written = new System.Collections.Generic.List<int>();
        var consume = ConsumeBlock.Create(join.Reader, written.Add);

        await Task.WhenAll(transform.RunAsync(), join.RunAsync());
        await Assert.ThrowsAsync<DivideByZeroException>(() => consume.RunAsync());

        Assert.Equal(new[] { 10, 5, -1 }, written);
    }

    private static ChannelReader<int> Source(params int[] items)
    {
        var channel = Channel.CreateUnbounded<int>();
        foreach (var item in items) channel.Writer.TryWrite(item);
        channel.Writer.Complete();
        return channel.Reader;
    }
}
