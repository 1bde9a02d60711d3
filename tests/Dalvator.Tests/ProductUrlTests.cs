using System;
using System.IO;
using Xunit;

namespace Dalvator.Tests;

public class ProductUrlTests
{
    [Fact]
    public void ServerUrlReplacementsSwapOnlyTheConfiguredOrigin()
    {
        // ProductUrl reads ServerUrlReplacements once from the application config file.
        var config = Path.Combine(Path.GetTempPath(), $"dalvator-tests-{Guid.NewGuid():N}.config");
        File.WriteAllText(config, """
            <?xml version="1.0" encoding="utf-8"?>
            <configuration><appSettings>
              <add key="ServerUrlReplacements" value="bad;https://api.example.com=>http://127.0.0.1:5080" />
            </appSettings></configuration>
            """);
        AppDomain.CurrentDomain.SetData("APP_CONFIG_FILE", config);

        Assert.Equal("http://127.0.0.1:5080/api/app/v1/user?x=1", ProductUrl.Resolve("HTTPS://api.example.com/api/app/v1/user?x=1"));
        Assert.Equal("http://127.0.0.1:5080", ProductUrl.Resolve("https://api.example.com"));
        Assert.Equal("https://api.example.com.evil.org/x", ProductUrl.Resolve("https://api.example.com.evil.org/x"));
        Assert.Equal("https://other.example.com/", ProductUrl.Resolve("https://other.example.com/"));
        File.Delete(config);
    }
}
