using System;
using System.ComponentModel;
using Logging;
using NLog;
using NLog.Config;
using NLog.Targets;
using Xunit;

namespace Foundation.Tests;

public class LoggingTests
{
    [Fact]
    public void LayoutRenderersWriteExceptionCodesAndInvariantText()
    {
        var factory = new LogFactory();
        factory.Setup().SetupExtensions(e => e.RegisterLayoutRenderers());
        var target = new MemoryTarget { Layout = "${exceptionCodes}|${exceptionInvariant:format=type}" };
        var config = new LoggingConfiguration(factory);
        config.AddRuleForAllLevels(target);
        factory.Configuration = config;

        var inner = new Win32Exception(5);
        var outer = new InvalidOperationException("outer", new Exception("middle", inner));
        factory.GetLogger("test").Error(outer);

        Assert.Equal("System.ComponentModel.Win32Exception=5|System.InvalidOperationException", Assert.Single(target.Logs));
    }
}
