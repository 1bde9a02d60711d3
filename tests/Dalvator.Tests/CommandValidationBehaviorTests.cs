using System.Threading.Tasks;
using Dalvator.CommandBehaviors;
using Dalvator.Commands;
using MediatR;
using Xunit;

namespace Dalvator.Tests;

public class CommandValidationBehaviorTests
{
    [Fact]
    public async Task CaptureCommandIsRefusedOnlyWhileAnOperationRuns()
    {
        var state = new OperationStateService();
        var capture = new CommandValidationBehavior<MakeDesktopScreenshotCommand, Unit>(state);
        var other = new CommandValidationBehavior<OpenHistoryCommand, Unit>(state);
        var calls = 0;
        RequestHandlerDelegate<Unit> next = _ => { calls++; return Unit.Task; };

        await capture.Handle(new MakeDesktopScreenshotCommand(), next, default);
        Assert.Equal(1, calls);

        Assert.True(state.TryStartOperation(OperationType.Video));
        await capture.Handle(new MakeDesktopScreenshotCommand(), next, default);
        Assert.Equal(1, calls);
        await other.Handle(new OpenHistoryCommand(), next, default);
        Assert.Equal(2, calls);

        state.StopOperation();
        await capture.Handle(new MakeDesktopScreenshotCommand(), next, default);
        Assert.Equal(3, calls);
    }
}
