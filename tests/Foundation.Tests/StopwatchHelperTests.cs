using System.Diagnostics;
using Common;
using Xunit;

namespace Foundation.Tests;

public class StopwatchHelperTests
{
    [Fact]
    public void MicrosecondsBetweenTimestamps()
    {
        Assert.Equal(1_500_000, StopwatchHelper.GetDurationInWholeMicroseconds(0, Stopwatch.Frequency * 3 / 2));
    }
}
