using System;
using System.Linq;
using Xunit;

namespace Dalvator.Tests;

public class CommandLineArgumentsTests
{
    public static TheoryData<CommandLineAction> Actions() => new(Enum.GetValues<CommandLineAction>());

    [Theory]
    [MemberData(nameof(Actions))]
    public void EachActionReachesTheRunningInstanceAsSent(CommandLineAction action)
    {
        var file = action == CommandLineAction.UploadFile ? @"C:\Users\a\Desktop\shot 1.png" : null;

        // The message AppInstanceCommandChannel writes to the pipe and parses on the other side.
        var received = CommandLineArguments.Deserialize(new CommandLineArguments(action, file).Serialize());

        Assert.Equal(action, received.Action);
        Assert.Equal(file, received.Argument);
    }

    [Theory]
    [InlineData("UploadFile")]
    [InlineData("Bogus|x")]
    public void UploadWithoutFileOrUnknownActionBecomesNone(string message)
    {
        Assert.Equal(CommandLineAction.None, CommandLineArguments.Deserialize(message).Action);
    }
}
